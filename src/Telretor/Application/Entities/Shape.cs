/*
 * A brick the ball chips away at. Each hit lowers its counter and, at zero, destroys it with a
 * burst of decoration effects. Its colour hue comes from the counter. A separate text element
 * shows the counter and is moved onto the shape each physics step. Passing
 * controller.finishPositionY ends the game and starts a crash flash on all shapes. Coming within
 * 200 units of that line triggers a one-time warning.
 */
using UnityEngine;
using Telretor.Entities;
using DG.Tweening;


namespace Telretor.Application.Entities {
	public class Shape : Element {
		[HideInInspector] public Vector2 Index;
		/// <summary>
		/// Hits remaining. It is decremented on each ball collision, and the shape is destroyed
		/// when it reaches 0.
		/// </summary>
		[HideInInspector] public int value;

		/// <summary>
		/// Hue in the 0–1 range. OnCreate seeds it randomly, but UpdateColor replaces it with a
		/// value derived from `value`.
		/// </summary>
		protected float color;
		protected Text text;

		/// <summary>
		/// Makes sure the near-finish warning fires only once per creation.
		/// </summary>
		private bool nearFinish;

		protected override void OnCreate () {
			base.OnCreate ();

			OnCreateText ();

			color = Math.Random (0d, 1d);

			transform.SetScale (1d);
			// Parented to the environment so that the environment's shake in DestoryByBall moves
			// the shapes with it.
			transform.SetParent (controller.environment);

			// Reset on each create, so that a re-created shape can warn again.
			nearFinish = false;
		}

		public void DestoryByBall (Entities.Ball ball = null) {
			// The decorations below still read transform.position and scale after Destroy, so they
			// are spawned where the shape was.
			Destroy ();

			{
				// A ring at twice the shape's scale. It fades out in 0.2s while growing to 1.5x
				// over 0.4s, and it is destroyed when the fade finishes.
				Node element = controller.elements.shapeDestroyDecoration1.Create ();
				element.transform.SetPosition (transform.position.x, transform.position.y);
				element.transform.SetScale (transform.GetScale () * 2);
				element.transform.SetFade (1d);
				element.Spawn (
					element.tweener.Sequence (element.tweener.Fade (0.2, 0d), element.tweener.Finish (() => {
						element.Destroy ();
					}))
				, element.tweener.Sequence (element.tweener.Scale (0.4, element.transform.GetScale () * 1.5)));

				switch (controller.environment.scheme) {
					case Environment.Scheme.DARK: {
						element.transform.SetColor (controller.scheme.Dark.Colors.ShapesDestroyDecorationColor);
						break;
					}
					case Environment.Scheme.BRIGHT: {
						element.transform.SetColor (controller.scheme.Bright.Colors.ShapesDestroyDecorationColor);
						break;
					}
				}
			}

			// Integer division sets the shard spacing. For example, a roll of 8 gives a step of 45
			// and shards at 0, 45, … 315. A roll of 7 gives a step of 51 and seven shards, the
			// last at 306.
			int step = 360 / Math.Random (6, 12);
			for (int angle = 0; angle < 360; angle += step) {
				Node element = controller.elements.shapeDestroyDecoration2.Create ();
				element.transform.SetScale (1d);
				element.transform.SetScaleY (Math.Random (1d, 2d));
				element.transform.SetRotation (angle);
				element.transform.SetFade (1d);

				// The +90 offset lines each shard's travel direction up with its sprite rotation.
				double radians = Math.Deg2Rad (angle + 90);
				float centerX = transform.position.x;
				float centerY = transform.position.y;
				float size = transform.GetWidthScaled ();
				float spread = Math.Random (0.35, 0.4);
				// Each shard starts 35–40% of the shape's scaled width out from the centre along
				// its angle.
				double toX = centerX + size * Math.Cos (radians) * spread;
				double toY = centerY + size * Math.Sin (radians) * spread;
				// Travel length is an even number. The normalized offset below turns it into a
				// move straight outward over 0.2s, while the shard's X scale shrinks to 0.
				int distance = Math.Random (60, 120) * 2;
				Vector2 offset = new Vector2 ((float)toX - centerX, (float)toY - centerY);
				offset.Normalize ();

				element.Spawn (
					element.tweener.Sequence (element.tweener.MoveBy (0.2, offset.x * distance, offset.y * distance, 0d))
				, element.tweener.Sequence (element.tweener.Scale (0.2, element.transform.GetScaleX (), 0d, 0d), element.tweener.Finish (() => {
						element.Destroy ();
					}))
				);

				element.transform.SetPosition (toX, toY);

				switch (controller.environment.scheme) {
					case Environment.Scheme.DARK: {
						element.transform.SetColor (controller.scheme.Dark.Colors.ShapesDestroyDecorationColor);
						break;
					}
					case Environment.Scheme.BRIGHT: {
						element.transform.SetColor (controller.scheme.Bright.Colors.ShapesDestroyDecorationColor);
						break;
					}
				}
			}

			// The floating "+" marker and the counter increment happen only when the shape has a
			// text element. The marker rises 100 units, wobbles ±20°, scales in and out, and then
			// destroys itself.
			if (text != null) {
				Node events = controller.elements.events.Create ();
				events.transform.SetPosition (transform.position.x, transform.position.y);
				events.transform.SetScale (0d);
				events.transform.SetRotation (10d);
				events.Spawn (
					events.tweener.Sequence (events.tweener.Delay (0.1), events.tweener.MoveBy (0.4, 0d, 100f))
				, events.tweener.Sequence (events.tweener.RotateBy (0.2, -20f), events.tweener.RotateBy (0.2, 20f), events.tweener.Loops (-1))
				, events.tweener.Sequence (events.tweener.Scale (0.1, 1d), events.tweener.Delay (0.2), events.tweener.Scale (0.1, 0d), events.tweener.Finish (() => {
						events.Destroy ();
					}))
				);

				switch (controller.environment.scheme) {
					case Environment.Scheme.DARK: {
						events.transform.SetColor (controller.scheme.Dark.Colors.TextPlusColor);
						break;
					}
					case Environment.Scheme.BRIGHT: {
						events.transform.SetColor (controller.scheme.Bright.Colors.TextPlusColor);
						break;
					}
				}
				controller.counter.OnCount (1);
			}

			// The shake ends by resetting the environment's X to 0, so that any leftover shake
			// offset does not stay on the scene.
			controller.environment.Sequence (controller.environment.tweener.Shake (0.2, 50, 100, 100, true)
			, controller.environment.tweener.Finish (() => {
					controller.environment.transform.SetPositionX (0d);
				}));

			if (ball != null) {
				Sound.Play (ball.audioShapeDestroy, pitch : ball.audioShapeDestroyState.Update (0.15));
			}
			Vibration.Vibrate (Vibration.Style.HIGH);
		}

		protected override void OnDestroy () {
			base.OnDestroy ();

			if (text != null) {
				text.Destroy ();
			}
		}

		protected virtual void OnCreateText () {
			text = (Text)controller.elements.text.Create ();
			text.transform.SetParent (controller.environment);
			text.transform.SetColor (0d, 0d, 0d, 1d);
			text.transform.SetScale (1d);
		}

		/// <summary>
		/// The base call always receives true. The local `audio` flag only decides whether this
		/// class plays a hit sound.
		/// </summary>
		protected override void OnCollisionEnterWithBall (Collision2D collision, Entities.Ball ball, bool audio = true) {
			base.OnCollisionEnterWithBall (collision, ball, true);

			// Unit vector from the ball to the shape. The shape and its text are pushed 30 units
			// along it in 0.05s and pulled back in 0.1s, while scaling to 1.2 and back.
			Vector2 offset = new Vector2 (transform.position.x - ball.transform.position.x, transform.position.y - ball.transform.position.y);
			double force = 30d;
			offset.Normalize ();
			this.Spawn (
				this.Sequence (this.MoveBy (0.05, offset.x * force, offset.y * force).SetEase (Ease.InSine), this.MoveBy (0.1, offset.x * -force, offset.y * -force).SetEase (Ease.InSine))
			, this.Sequence (this.Scale (0.1, 1.2), this.Scale (0.15, 1d))
			);

			if (text != null) {
				// The text flashes white for 0.1s and then returns to the black set in
				// OnCreateText.
				text.transform.SetColor (1d, 1d, 1d, 1d);
				text.Spawn (
					text.Sequence (text.Delay (0.1), text.Finish (() => {
				text.transform.SetColor (0d, 0d, 0d, 1d);
			}))
				, text.Sequence (text.MoveBy (0.05, offset.x * force, offset.y * force).SetEase (Ease.InSine), text.MoveBy (0.1, offset.x * -force, offset.y * -force).SetEase (Ease.InSine))
				, text.Sequence (text.Scale (0.1, 1.2), text.Scale (0.15, 1d))
				);
			}

			// The counter is decremented before the check. A shape created with value 1 is
			// destroyed on its first hit.
			if (--value == 0) {
				DestoryByBall (ball);
			} else {
				// A surviving hit refreshes the hue and the displayed number for the new value.
				UpdateState ();
				if (audio) {
					if (Math.Probably (10d) && (ball.audioCollision2.clip != null)) {
						Sound.Play (ball.audioCollision2, pitch : Math.Random (0.5, 1.5));
					} else {
						Sound.Play (ball.audioCollision, pitch : ball.audioCollisionState.Update (0.05));
					}
				}
				Vibration.Vibrate (Vibration.Style.LITTLE);
			}
		}

		protected override void OnCollisionEnterWithCoin (Collision2D collision, Entities.Coin coin) {
			base.OnCollisionEnterWithCoin (collision, coin);
		}

		/// <summary>
		/// Stops play by disabling input. The name guard keeps the 10-loop flash from stacking,
		/// even though FixedUpdate calls this every step while the shape is past the finish line.
		/// </summary>
		protected virtual void Crash () {
			controller.control.SetInteractions (false);

			if (GetTween ("tween.crash") == null) {
				// The first step lifts each channel to (c+1)*0.9, which is lighter than c. The
				// second step returns the channel to its current value.
				this.Sequence (this.Color (0.1, (transform.GetColor ().r + 1) * 0.9, (transform.GetColor ().g + 1) * 0.9, (transform.GetColor ().b + 1) * 0.9, 1d), this.Color (0.21, transform.GetColor ().r, transform.GetColor ().g, transform.GetColor ().b, 1d), this.Loops (10), this.Name ("tween.crash"));
			}
			{
				Pool[] pools = {controller.elements.triangle, controller.elements.square, controller.elements.circle, controller.elements.bonusBall};
				foreach (Pool pool in pools) {
					foreach (Node element in pool.GetElements ()) {
						if (element.states.create) {
							// Stops every created element's near-finish flash. UpdateColor then
							// repaints each shape with its value-based colour, so no shape keeps a
							// half-lightened tint.
							element.tweener.StopTween ("tween.action");
							if (element.GetComponent<Shape> () != null) {
								element.GetComponent<Shape> ().UpdateColor ();
							}
						}
					}
				}
			}
			
		}

		public virtual void SetIndex (int x, int y) {
			Index = new Vector2 (x, y);
		}

		public virtual void SetValue (int value) {
			this.value = value;
		}

		public virtual void UpdateColor () {
			// The hue steps 0.034 per hit point and wraps into [0,1). For example, value 10 gives
			// 0.396, and value 30 gives 1.076, which wraps to 0.076.
			this.color = (float)(value * 0.034 + 0.056);
			while (this.color >= 1d) {
				this.color -= 1f;
			}

			float hue = this.color;
			float saturation = 0;
			float brightness = 0;

			switch (controller.environment.scheme) {
				case Environment.Scheme.DARK: {
					saturation = controller.scheme.Dark.staturation;
					brightness = controller.scheme.Dark.value;
					// Hues above 0.5 take the scheme's corrected saturation and brightness. For
					// example, value 14 gives a hue of 0.532 and takes the corrected set.
					if (hue > 0.5) {
						saturation = controller.scheme.Dark.staturationCorrected;
						brightness = controller.scheme.Dark.valueCorrected;
					}
					break;
				}
				case Environment.Scheme.BRIGHT: {
					saturation = controller.scheme.Bright.staturation;
					brightness = controller.scheme.Bright.value;
					if (hue > 0.5) {
						saturation = controller.scheme.Bright.staturationCorrected;
						brightness = controller.scheme.Bright.valueCorrected;
					}					
					break;
				}
			}

			transform.SetColor (Color.HSVToRGB (hue, saturation, brightness));
		}

		public virtual void UpdateState () {
			UpdateColor ();

			if (text != null) {
				text.SetData (value);
			}
		}

		public virtual void SetPosition (double x, double y) {
			transform.SetPosition (x, y);

			if (text != null) {
				text.transform.SetPosition (transform.GetPositionX (), transform.GetPositionY ());
			}
		}

		protected override void FixedUpdate () {
			base.FixedUpdate ();

			// The text is not a child of the shape, so it is snapped to the shape here each step
			// and does not inherit the shape's rotation.
			text.transform.SetPosition (transform.GetPositionX (), transform.GetPositionY ());

			// This runs before the state check, so the crash flash continues after the state has
			// left GAME.
			if (transform.position.y > controller.finishPositionY) {
				Crash ();
			}

			if (controller.state != Controller.State.GAME) {
				return;
			}

			if (transform.position.y > controller.finishPositionY) {
				controller.ChangeState (Controller.State.FINISH, 0);
			}

			if (!nearFinish) {
				// This check is skipped once the state leaves GAME. Within 200 units of the
				// finish, it shows the eliminate prompt and starts a looping lighten flash
				// ("tween.action") and a looping shake ("tween.action1").
				if (transform.position.y > (controller.finishPositionY - 200)) {
					nearFinish = true;
					controller.ShowEliminate ();
					if (GetTween ("tween.action") == null) {
						this.Spawn (
							this.Sequence (this.Color (0.1, (transform.GetColor ().r + 1) * 0.9, (transform.GetColor ().g + 1) * 0.9, (transform.GetColor ().b + 1) * 0.9, 1d), this.Color (0.21, transform.GetColor ().r, transform.GetColor ().g, transform.GetColor ().b, 1d), this.Loops (-1), this.Name ("tween.action"))
						, this.Sequence (this.Shake (0.2, 10, 40, 100, true), this.Shake (0.2, 10, 40, 100, true), this.Shake (0.2, 10, 40, 100, true), this.Loops (-1), this.Name ("tween.action1"))
						);
					}
				}
			}
		}
	}
}

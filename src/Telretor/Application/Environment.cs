/*
 * Holds the active colour scheme and applies it to the whole scene. It repaints pooled elements,
 * the camera background and the screens whenever the scheme is toggled or a game starts. It relays
 * the menu, game and finish transitions to the generator. It derives the difficulty value that
 * newly created shapes read when they set their hit counts. It finds a live shape by its grid
 * index.
 */
using UnityEngine;
using Telretor.Entities;
using Telretor.Application.Entities;


namespace Telretor.Application {
	public class Environment : Entities.Entity {
		public enum Scheme {
			DARK,
			BRIGHT
		}

		/// <summary>
		/// Read by shapes and decorations when they pick colours. Changing it has no visible effect
		/// until UpdateScheme runs.
		/// </summary>
		public Scheme scheme;

		protected override void OnStart () {
			scheme = Scheme.DARK;
		}

		public virtual void OnMenu () {
			controller.generator.OnMenu ();
		}

		public virtual void OnGame () {
			controller.generator.OnGame ();
			// Repainted at the start of each game, so that elements created since the last scheme
			// change match the current scheme.
			UpdateScheme ();
		}

		public virtual void OnFinish () {
			controller.generator.OnFinish ();
		}

		public virtual void OnStore () {

		}

		public virtual void OnPinball () {

		}

		public virtual void OnPromotion () {

		}

		public virtual void UpdateMenu () {

		}

		public virtual void UpdateGame () {

		}

		public virtual void UpdateFinish () {

		}

		public virtual void UpdateStore () {

		}

		public virtual void UpdatePinball () {

		}

		public virtual void UpdatePromotion () {

		}

		/// <summary>
		/// Difficulty rises by one every three generator steps through integer division. For
		/// example, index 0–2 gives 1 and index 7 gives 3.
		/// </summary>
		public virtual int Value () {
			return 1 + controller.generator.Index / 3;
		}

		/// <summary>
		/// Returns the first created triangle, square or circle at the given index, or null if
		/// there is none. Elements are cast to Shape, so these pools must hold only Shapes.
		/// </summary>
		public virtual Shape Shape (int x, int y) {
			Vector2 index = new Vector2 (x, y);
			Pool[] pools = {controller.elements.triangle, controller.elements.square, controller.elements.circle};
			foreach (Pool pool in pools) {
				foreach (Shape element in pool.GetElements ()) {
					if (element.states.create && element.Index == index) {
						return element;
					}
				}
			}
			return null;
		}

		public virtual void ChangeScheme () {
			switch (scheme) {
				case Scheme.DARK: {
					scheme = Scheme.BRIGHT;
					break;
				}
				case Scheme.BRIGHT: {
					scheme = Scheme.DARK;
					break;
				}
			}
			// Stored as the enum's integer, where DARK is 0 and BRIGHT is 1, and saved immediately
			// before the scene is repainted.
			PlayerPrefs.SetInt ("states.scheme", (int)scheme);
			PlayerPrefs.Save ();
			UpdateScheme ();
		}

		public virtual void UpdateScheme () {
			switch (scheme) {
				case Scheme.DARK: {
					controller.cameras.main.GetComponent<Camera> ().backgroundColor = controller.scheme.Dark.Colors.BackgroundColor;

					// Ball bodies are recoloured only when the selected store item has index 1001.
					// Ball and coin trails are recoloured for every selection.
					if (Application.Controller.Store.GetReferenceByState(Telretor.Application.UI.Store.Reference.State.SELECTED).Index == 1001) {
						foreach (Node element in controller.elements.ball.GetElements ()) {
							element.transform.SetColor (controller.scheme.Dark.Colors.BallColor);
						} 
					}
					foreach (Node element in controller.elements.ball.GetElements()) {
						element.GetComponent<TrailRenderer>().material.color = controller.scheme.Dark.Colors.BallTrailColor;
					}
					foreach (Node element in controller.elements.coin.GetElements()) {
						element.GetComponent<TrailRenderer>().material.color = controller.scheme.Dark.Colors.BallTrailColor;
					}
					foreach (Node element in controller.elements.bonusBall.GetElements ()) {
						element.transform.SetColor (controller.scheme.Dark.Colors.BonusBallColor);
					}
					foreach (Node element in controller.elements.shapeDestroyDecoration1.GetElements ()) {
						element.transform.SetColor (controller.scheme.Dark.Colors.ShapesDestroyDecorationColor);
					}
					foreach (Node element in controller.elements.shapeDestroyDecoration2.GetElements ()) {
						element.transform.SetColor (controller.scheme.Dark.Colors.ShapesDestroyDecorationColor);
					}
					foreach (Node element in controller.elements.control.GetElements ()) {
						element.transform.SetColor (controller.scheme.Dark.Colors.ControlColor);
					}
					foreach (Node element in controller.elements.events.GetElements ()) {
						element.transform.SetColor (controller.scheme.Dark.Colors.TextPlusColor);
					}
					controller.elements.controls.decoration.transform.SetColor (controller.scheme.Dark.Colors.ControlColor);
					break;
				}
				case Scheme.BRIGHT: {
					controller.cameras.main.GetComponent<Camera> ().backgroundColor = controller.scheme.Bright.Colors.BackgroundColor;
					if (Application.Controller.Store.GetReferenceByState (Telretor.Application.UI.Store.Reference.State.SELECTED).Index == 1001) {
						foreach (Node element in controller.elements.ball.GetElements ()) {
							element.transform.SetColor (controller.scheme.Bright.Colors.BallColor);
						}
					}
					foreach (Node element in controller.elements.ball.GetElements()) {
						element.GetComponent<TrailRenderer>().material.color = controller.scheme.Bright.Colors.BallTrailColor;
					}
					foreach (Node element in controller.elements.coin.GetElements()) {
						element.GetComponent<TrailRenderer>().material.color = controller.scheme.Bright.Colors.BallTrailColor;
					}
					foreach (Node element in controller.elements.bonusBall.GetElements ()) {
						element.transform.SetColor (controller.scheme.Bright.Colors.BonusBallColor);
					}
					foreach (Node element in controller.elements.shapeDestroyDecoration1.GetElements ()) {
						element.transform.SetColor (controller.scheme.Bright.Colors.ShapesDestroyDecorationColor);
					}
					foreach (Node element in controller.elements.shapeDestroyDecoration2.GetElements ()) {
						element.transform.SetColor (controller.scheme.Bright.Colors.ShapesDestroyDecorationColor);
					}
					foreach (Node element in controller.elements.control.GetElements ()) {
						element.transform.SetColor (controller.scheme.Bright.Colors.ControlColor);
					}
					foreach (Node element in controller.elements.events.GetElements ()) {
						element.transform.SetColor (controller.scheme.Bright.Colors.TextPlusColor);
					}
					controller.elements.controls.decoration.transform.SetColor (controller.scheme.Bright.Colors.ControlColor);
					break;
				}
			}

			// Every element in the shape pools is repainted, whether or not it is currently
			// created, so the pools are already in the right scheme when they are reused.
			foreach (Shape element in controller.elements.circle.GetElements ()) {
				element.UpdateColor ();
			}
			foreach (Shape element in controller.elements.square.GetElements ()) {
				element.UpdateColor ();
			}
			foreach (Shape element in controller.elements.triangle.GetElements ()) {
				element.UpdateColor ();
			}

			// Each screen is notified after the scene has been repainted, so the screens can
			// update their own colours.
			controller.screens.menu.OnSchemeChanged ();
			controller.screens.game.OnSchemeChanged ();
			controller.screens.finish.OnSchemeChanged ();
			controller.screens.pause.OnSchemeChanged ();
			controller.screens.pinball.OnSchemeChanged ();
		}
	}
}

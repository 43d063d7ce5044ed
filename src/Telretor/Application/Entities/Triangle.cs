/*
 * A spinning Shape whose hit count is set on creation from the environment's difficulty value plus
 * a bonus of at least 2.
 */
using UnityEngine;
using Telretor.Entities;


namespace Telretor.Application.Entities {
	public class Triangle : Shape {
		protected override void OnCreate () {
			base.OnCreate ();

			{
				// Bonus is 20% with a minimum of 2, truncated. Value 3 gives 5, and value 20 gives
				// 24.
				value = (int)(controller.environment.Value () + Math.Max (2d, controller.environment.Value () * 0.2));

				transform.SetRotation (0d);
				this.Sequence (
					this.RotateBy (6d, 360d * (Math.Probably (50) ? 1 : -1))
				, this.Loops (-1));

				UpdateState ();
			}
		}

		protected override void OnDestroy () {
			base.OnDestroy ();
		}
	}
}

/*
 * A spinning Shape whose hit count is set on creation from the environment's difficulty value plus
 * a bonus of at least 1.
 */
using UnityEngine;
using Telretor.Entities;


namespace Telretor.Application.Entities {
	public class Square : Shape {
		protected override void OnCreate () {
			base.OnCreate ();

			{
				// Bonus is 10% with a minimum of 1, truncated. Value 3 gives 4, and value 25 gives
				// 27.
				value = (int)(controller.environment.Value () + Math.Max (1d, controller.environment.Value () * 0.1));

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

/*
 * Shape that, on creation, takes its value from controller.environment.Value() and then calls
 * UpdateState with that value set.
 */
using Telretor.Application.Entities;
using UnityEngine;

namespace Telretor.Application.Entities
{
    public class Circle : Shape
    {
        protected override void OnCreate()
        {
            base.OnCreate();
            
            value = controller.environment.Value();

            UpdateState();
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}

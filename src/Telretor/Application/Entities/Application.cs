/*
 * Button that, after the base click handling, asks Media to open the application named by the
 * inspector's id and bundle.
 */
using Telretor.Entities;
using UnityEngine;
using Telretor.Platform;

namespace Telretor.Application.Entities
{
    public class Application : Button
    {
        [Header("Application settings")]
        public string bundle;
        public string id;

         protected override void OnPointerClick()
        {
            base.OnPointerClick();
            
            // call open app
            Media.OpenApplication(id, bundle);
        }
    }
}

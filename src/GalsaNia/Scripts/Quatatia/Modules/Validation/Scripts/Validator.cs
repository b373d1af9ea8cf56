/*
 * A Unity component that holds a fixed list of validations, runs them as coroutines on demand and
 * draws each one's status in a full-screen scrollable immediate-mode GUI on every OnGUI pass.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Validation.Validators;
using UnityEngine;
 
namespace GalsaNia.Quatatia.Modules.Validation.Scripts {
    public class Validator : MonoBehaviour
    {
        private Vector2 scrollPosition;

        private EnsuredService<IMessageBus> _bus = new EnsuredService<IMessageBus>();

        private List<IValidation> _validations = new List<IValidation>();

        private void Awake() {
            _validations.Add(new IconValidator());
            _validations.Add(new CacheValidator());
            
            // Subscribes in Awake, but the handler does nothing.
            _bus.Service.Subscribe<AllInitializedMessage>(OnAllInitialized);
        }
        
        private void OnAllInitialized(AllInitializedMessage obj)
        {

        }

        public void Validate()
        {
            // Stops any run still in progress before starting every validation again, so repeated
            // calls do not leave overlapping coroutines.
            StopAllCoroutines();
            
            foreach (IValidation validation in _validations)
            {
                StartCoroutine(validation.StartValidation());
            }
        }

        private void OnGUI () {

            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
            // The returned position is kept in the field so the scroll offset persists across GUI
            // passes; each Begin call must stay paired with its End call below.
            scrollPosition = GUILayout.BeginScrollView(scrollPosition);
            
            foreach (IValidation validation in _validations) {
                validation.DrawStatus();
            }
            
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }
    }
}

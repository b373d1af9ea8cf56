/*
 * Builds and caches one GUIStyle per validation style, so status text is drawn in 14-point bold in
 * white, green or red.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
 
namespace GalsaNia.Quatatia.Modules.Validation {
    public class ValidationGUI {
        
        private static Dictionary<ValidationStyle, GUIStyle> _styles = new Dictionary<ValidationStyle, GUIStyle>();
        
        public static GUIStyle GetValidationGUIStyle(ValidationStyle style) {
            GUIStyle guiStyle;
            // The cache is static, so each style object is created once and shared by all callers.
            if (_styles.TryGetValue(style, out guiStyle)) {
                return guiStyle;
            }
            
            guiStyle = new GUIStyle {
                fontSize = 14,
                fontStyle = FontStyle.Bold,
            };
            
            // Any style value not listed here keeps the default text color.
            switch (style) {
                   case ValidationStyle.normal:
                    guiStyle.normal.textColor = Color.white;
                    break;
                case ValidationStyle.success:
                    guiStyle.normal.textColor = Color.green;
                    break;
                case ValidationStyle.error:
                    guiStyle.normal.textColor = Color.red;
                    break;
            }
            
            _styles.Add(style, guiStyle);
            
            return guiStyle;
        }
    }
}

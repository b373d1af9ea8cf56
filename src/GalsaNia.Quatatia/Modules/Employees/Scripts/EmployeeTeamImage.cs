/*
 * Shows a team template's icon, and two extra copies of the same icon when the team has more than
 * one employee. Setting Template refreshes at once, and a null template hides the whole object.
 * Icon2 and Icon3 are touched only when both are assigned. For example, a template with three
 * employees shows all three images, while one with a single employee shows only Icon.
 */
using Assets.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts {
    public class EmployeeTeamImage : MonoBehaviour {
        
        public Image Icon;
        public Image Icon2;
        public Image Icon3;
        
        private VOEmployeeTeamTemplate _template;
        public VOEmployeeTeamTemplate Template {
            get { return _template; }
            set{
                _template = value;
                Refresh();
            }
        }

        private void Refresh() {
            if (_template == null) {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            if (Icon != null) {
                Icon.sprite = IconUtils.GetIcon(_template.Icon);
            }

            if (Icon2 != null && Icon3 != null) {
                if (_template.Employees.Count > 1) {
                    Icon2.sprite = IconUtils.GetIcon(_template.Icon);
                    Icon3.sprite = IconUtils.GetIcon(_template.Icon);
                    Icon2.gameObject.SetActive(true);
                    Icon3.gameObject.SetActive(true);
                }
                else {
                    Icon2.gameObject.SetActive(false);
                    Icon3.gameObject.SetActive(false);
                }
            }
        }
        
        
    }
}

/*
 * One cell of the team-template swipe list, showing a localized description and the team image.
 * Setting Template refreshes the cell, and a null template hides it, which is how the list's reset
 * delegate clears recycled cells. A click passes the template upward by message name, where
 * ChooseEmployeeNotification handles it.
 */
using Assets.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts {

    
	public class EmployeeTeamTemplateViewModel : ViewModelBehavior {
        
        public Text EmployeeTeamDescription;
        public EmployeeTeamImage TeamImage;
        
        private VOEmployeeTeamTemplate _template;
        public VOEmployeeTeamTemplate Template {
            get { return _template; }
            set {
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

            if (EmployeeTeamDescription != null) {
                // The key is built from the template Id; for an Id abc it is
                // employee_teams_abc_description.
                EmployeeTeamDescription.text = Loca.Get("employee_teams_" + _template.Id + "_description");
            }

            if (TeamImage != null) {
                TeamImage.Template = _template;
            }
        }

        public void OnClick() {
            // Matched by method name on parent components, so this string must stay equal to
            // ChooseEmployeeNotification.OnEmployeeTeamTemplateClicked.
            SendMessageUpwards("OnEmployeeTeamTemplateClicked", _template);
        }
    }
}

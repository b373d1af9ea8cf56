/*
 * Shows one employee template's description and passes clicks up to parent objects. Assigning
 * Template stores it and rewrites the description right away, from a key built from the template's
 * Id. A click sends OnEmployeeTemplateClicked up the hierarchy with that template.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeTemplateViewModel : ViewModelBehavior
    {
        public Text EmployeeDescription;
        public Image Icon;

        private VOEmployeeTemplate _template;
        public VOEmployeeTemplate Template
        {
            get { return _template; }
            set
            {
                _template = value;
                Refresh();
            }
        }
        
        private void Refresh()
        {
            if (EmployeeDescription != null)
            {
                // Example: a template Id of gardener gives the key employee_gardener_description.
                EmployeeDescription.text = Loca.Get("employee_"+_template.Id+"_description");
            }
        }

        public void OnClick()
        {
            gameObject.SendMessageUpwards("OnEmployeeTemplateClicked", _template);
        }

    }
}

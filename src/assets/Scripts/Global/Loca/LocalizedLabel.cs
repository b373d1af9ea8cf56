/*
 * Shows a UI Text in the current language. On Awake it reads the label's own text as the
 * localization key and hands the label, the key and any key/value parameters to the localization
 * service. UpdateParams edits the Parameters list and retranslates, so that list is the state
 * shared between inspector setup and runtime calls.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedLabel : MonoBehaviour {
    private ILocalization _loca;
    private Text _label;
    private string _locaKey;
    /// <summary>
    /// Each entry's defaultValue is the value sent for its key. Keys must be unique, or
    /// Dictionary.Add in convertParamsToDict throws.
    /// </summary>
    public List<LocaParameter> Parameters;

    private void Awake() {
        this._loca = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<ILocalization>();
        this._label = this.GetComponent<Text>();
        // The key is cached once here, so later refreshes reuse the original key rather than
        // whatever the label shows at that time.
        this._locaKey = this._label.text;
        RefreshTranslation();
    }

    public void RefreshTranslation() {
        this._loca.GetStringLazyInit(this._label, label => label.text, this._locaKey, convertParamsToDict());
    }

    private Dictionary<string, string> convertParamsToDict() {
        // Stays null when the list is null or empty, so the service receives null rather than an
        // empty dictionary.
        Dictionary<string, string> result = null;
        if(Parameters != null && Parameters.Count > 0) {
            result = new Dictionary<string, string>();
            foreach(LocaParameter param in Parameters) {
                string value = param.defaultValue;
                result.Add(param.key, value);
            }
        }
        return result;
    }

    /// <summary>
    /// Sets every parameter with this key to value, or appends a new parameter if none matched,
    /// then retranslates.
    /// </summary>
    public void UpdateParams(string key, string value) {
        bool valueUpdated = false;
        foreach(LocaParameter param in Parameters) {
            if(param.key == key) {
                param.defaultValue = value;
                valueUpdated = true;
            }
        }
        if(!valueUpdated) {
            LocaParameter locaParameter = new LocaParameter(key, value);
            Parameters.Add(locaParameter);
        }
        RefreshTranslation();
    }
}

[Serializable]
public class LocaParameter {
    public string key;
    public string defaultValue;

    public LocaParameter(string key, string defaultValue) {
        this.key = key;
        this.defaultValue = defaultValue;
    }
}

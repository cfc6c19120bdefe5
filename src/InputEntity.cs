/*
 * Shows a label beside a text input and passes the typed text, or the hint text when the field is
 * empty, to a callback on submit and on each change.
 */
using System;
using UnityEngine;

public class InputEntity : MonoBehaviour
{
    public UILabel uiName;
    public UIInput uiInput;

    public void Setup(string name, string inputHint, Action<string> onSubmit = null)
    {
        uiName.text = name;
        uiInput.defaultText = inputHint;
        // Each Setup call adds new handlers without removing earlier ones.
        uiInput.onSubmit.Add(new EventDelegate(()=> { if (onSubmit == null) return; if (string.IsNullOrEmpty(uiInput.value)) onSubmit(uiInput.defaultText); else onSubmit(uiInput.value); }));
        uiInput.onChange.Add(new EventDelegate(()=> { if (onSubmit == null) return; if (string.IsNullOrEmpty(uiInput.value)) onSubmit(uiInput.defaultText); else onSubmit(uiInput.value); }));
    }
}

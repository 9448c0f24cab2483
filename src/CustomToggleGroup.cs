/*
 * A ToggleGroup that tracks the selected toggle as an integer index into Toggles and raises
 * OnValueChanged with that index. Start wires every toggle so that turning one on sets Value, and
 * setting Value turns the matching toggle on and fires the event.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class CustomToggleGroup : ToggleGroup
{
    [SerializeField] public List<Toggle> Toggles;
    public UnityEvent<int> OnValueChanged;

    [SerializeField]
    private int _value;
    public int Value { get => _value; 
        set
        {
            _value = value;
            // Value must be a valid index into Toggles, e.g. 0 to 2 for three toggles.
            Toggles[value].isOn = true;
            OnValueChanged?.Invoke(value);
        }
    }

    protected override void Start()
    {
        base.Start();
        foreach (Toggle toggle in Toggles)
        {
            toggle.onValueChanged.AddListener(a =>
            {
                ToggleChanged(Toggles.IndexOf(toggle), toggle.isOn);
            });

        }
    }
    private void CheckToggles()
    {
        Toggles.Clear();
        if (this != null && GetComponentsInChildren<Toggle>() != null)
        {
            Toggles = GetComponentsInChildren<Toggle>().ToList();
        }
        
    }

    private void OnApplicationQuit()
    {
        foreach (Toggle toggle in Toggles)
        {
            toggle.onValueChanged.RemoveAllListeners();
        }
    }


    void ToggleChanged(int index, bool isOn)
    {
        // Only an on-change to a different index passes here, so the off event of the old toggle
        // and re-selecting the current toggle do not fire the event again.
        if (isOn && Value != index )
        {
            Value = index;
        }
    }


}

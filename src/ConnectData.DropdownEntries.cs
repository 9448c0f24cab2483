/*
 * Three serializable structs, each pairing a value of type ApplicationSettings, Player or
 * NetworkSettings with the same three fields: an editable flag, an option string and an on/off
 * flag.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEditor;
using UnityEngine.Localization;
using System;
using Object = System.Object;
using UnityEngine.SceneManagement;

public partial class ConnectData : MonoBehaviour
{

    /// <summary>
    /// Serializable lets Unity store instances of these structs, such as in fields shown in the
    /// inspector.
    /// </summary>
    [Serializable]
    public struct ApplicationSettingsPropertiesDropdown
    {
        public ApplicationSettings type;
        public bool editable;
        public string option;
        public bool turnedOn;
    }

    [Serializable]
    public struct PlayerPropertiesDropdown
    {
        public Player type;
        public bool editable;
        public string option;
        public bool turnedOn;
    }

    [Serializable]
    public struct NetworkSettingsPropertiesDropdown
    {
        public NetworkSettings type;
        public bool editable;
        public string option;
        public bool turnedOn;
    }
}

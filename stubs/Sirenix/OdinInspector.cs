// Stand-in for Sirenix.OdinInspector: the inspector attributes src uses (they take their arguments and draw nothing) and the Serialized base classes as plain subclasses.
using System;
using Sirenix.Serialization;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public enum InfoMessageType { Error }

    public enum TitleAlignments { Centered }

    /// <summary>
    /// Unlike Odin's SerializedMonoBehaviour and SerializedScriptableObject, which run Odin's
    /// serializer through Unity's serialization callbacks, these are plain subclasses, so only
    /// Unity's own serializer stores their fields. The serializationData field below is never read
    /// or written.
    /// </summary>
    public abstract class SerializedMonoBehaviour : MonoBehaviour { }

    public abstract class SerializedScriptableObject : ScriptableObject
    {
        private SerializationData serializationData;
    }

    public sealed class ShowInInspectorAttribute : Attribute { }

    public sealed class ReadOnlyAttribute : Attribute { }

    public sealed class RequiredAttribute : Attribute { }

    public sealed class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, bool animate = true) { }
        public ShowIfAttribute(string condition, object optionalValue, bool animate = true) { }
    }

    public sealed class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition, bool animate = true) { }
        public HideIfAttribute(string condition, object optionalValue, bool animate = true) { }
    }

    public sealed class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string action) { }
    }

    public sealed class ValidateInputAttribute : Attribute
    {
        public ValidateInputAttribute(string condition, string defaultMessage = null, InfoMessageType messageType = InfoMessageType.Error)
        {
        }
    }

    public sealed class PreviewFieldAttribute : Attribute
    {
        public float Height;
    }

    public sealed class LabelWidthAttribute : Attribute
    {
        public LabelWidthAttribute(float width) { }
    }

    public sealed class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text) { }
    }

    public sealed class ListDrawerSettingsAttribute : Attribute
    {
        public bool ShowIndexLabels;
        public string ListElementLabelName;
        public string OnBeginListElementGUI;
    }

    public sealed class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(float order) { }
    }

    public sealed class TableMatrixAttribute : Attribute
    {
        public bool SquareCells;
        public string DrawElementMethod;
    }

    public sealed class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group) { }
    }

    public sealed class HorizontalGroupAttribute : Attribute
    {
        public HorizontalGroupAttribute(string group) { }
    }

    public sealed class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, string subtitle, TitleAlignments titleAlignment, bool horizontalLine, bool bold)
        {
        }
    }
}

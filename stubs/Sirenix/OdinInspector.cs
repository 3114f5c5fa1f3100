// Stand-in for Sirenix.OdinInspector: the inspector attributes src uses (they keep their arguments and draw nothing) and the Serialized base classes as plain subclasses.
using System;
using Sirenix.Serialization;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public enum InfoMessageType { None, Info, Warning, Error }

    public enum TitleAlignments { Left, Centered, Right, Split }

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
        public string Condition;
        public object Value;
        public bool Animate;

        public ShowIfAttribute(string condition, bool animate = true) { Condition = condition; Animate = animate; }
        public ShowIfAttribute(string condition, object optionalValue, bool animate = true) { Condition = condition; Value = optionalValue; Animate = animate; }
    }

    public sealed class HideIfAttribute : Attribute
    {
        public string Condition;
        public object Value;
        public bool Animate;

        public HideIfAttribute(string condition, bool animate = true) { Condition = condition; Animate = animate; }
        public HideIfAttribute(string condition, object optionalValue, bool animate = true) { Condition = condition; Value = optionalValue; Animate = animate; }
    }

    public sealed class OnValueChangedAttribute : Attribute
    {
        public string Action;
        public OnValueChangedAttribute(string action) { Action = action; }
    }

    public sealed class ValidateInputAttribute : Attribute
    {
        public string Condition;
        public string DefaultMessage;
        public InfoMessageType MessageType;

        public ValidateInputAttribute(string condition, string defaultMessage = null, InfoMessageType messageType = InfoMessageType.Error)
        {
            Condition = condition;
            DefaultMessage = defaultMessage;
            MessageType = messageType;
        }
    }

    public sealed class PreviewFieldAttribute : Attribute
    {
        public float Height;
    }

    public sealed class LabelWidthAttribute : Attribute
    {
        public float Width;
        public LabelWidthAttribute(float width) { Width = width; }
    }

    public sealed class LabelTextAttribute : Attribute
    {
        public string Text;
        public LabelTextAttribute(string text) { Text = text; }
    }

    public sealed class ListDrawerSettingsAttribute : Attribute
    {
        public bool ShowIndexLabels;
        public string ListElementLabelName;
        public string OnBeginListElementGUI;
    }

    public sealed class PropertyOrderAttribute : Attribute
    {
        public float Order;
        public PropertyOrderAttribute(float order) { Order = order; }
    }

    public sealed class TableMatrixAttribute : Attribute
    {
        public bool SquareCells;
        public string DrawElementMethod;
    }

    public sealed class BoxGroupAttribute : Attribute
    {
        public string GroupID;
        public BoxGroupAttribute(string group) { GroupID = group; }
    }

    public sealed class HorizontalGroupAttribute : Attribute
    {
        public string GroupID;
        public HorizontalGroupAttribute(string group) { GroupID = group; }
    }

    public sealed class TitleAttribute : Attribute
    {
        public string Title;
        public string Subtitle;
        public TitleAlignments TitleAlignment;
        public bool HorizontalLine;
        public bool Bold;

        public TitleAttribute(string title, string subtitle, TitleAlignments titleAlignment, bool horizontalLine, bool bold)
        {
            Title = title;
            Subtitle = subtitle;
            TitleAlignment = titleAlignment;
            HorizontalLine = horizontalLine;
            Bold = bold;
        }
    }
}

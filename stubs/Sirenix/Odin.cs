// Stands in for Odin Inspector (Sirenix): editor-only attributes; they do nothing at run time.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes
    {
        Large
    }

    public sealed class ButtonAttribute : Attribute
    {
        public string Name;
        public ButtonSizes ButtonSizes;

        public ButtonAttribute()
        {
        }

        public ButtonAttribute(string name)
        {
            Name = name;
        }
    }

    public sealed class GUIColorAttribute : Attribute
    {
        public GUIColorAttribute(float r, float g, float b, float a = 1)
        {
        }
    }

    public sealed class InlineEditorAttribute : Attribute
    {
    }

    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    public sealed class ShowInInspectorAttribute : Attribute
    {
    }

    public sealed class TabGroupAttribute : Attribute
    {
        public TabGroupAttribute(string tab)
        {
        }
    }
}

namespace Sirenix.Serialization
{
    // The namespace is only named by a using in src; this attribute keeps it present.
    public sealed class OdinSerializeAttribute : Attribute
    {
    }
}

using System;

namespace BusinessSystemExternalControlsLibrary.Model
{
    /// <summary>
    /// The text stored for an enum value in place of its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class Description : Attribute
    {
        public Description(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}

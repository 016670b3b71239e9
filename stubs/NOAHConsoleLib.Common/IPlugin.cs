// Stand-in for NOAHConsoleLib.Common, the plug-in interface of the console host (a host program not in
// the files) that loads 013 and 015: what a plug-in gives the host and what the host calls on it, with
// only the members that the plug-ins use.
namespace NOAHConsoleLib.Common
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>The kind of page a plug-in adds to the console.</summary>
    public enum PluginType
    {
        BUSINESS,
        Settings
    }

    /// <summary>The console host as a plug-in sees it.</summary>
    public interface INOAHConsoleObject
    {
    }

    /// <summary>A message the host sends to its plug-ins.</summary>
    public class PluginMsg
    {
    }

    /// <summary>A page of a plug-in that the host lists under the plug-in's caption.</summary>
    public class SubItem
    {
        public SubItem(string caption, Guid guid)
        {
            Caption = caption;
            Guid = guid;
        }

        public string Caption { get; private set; }

        /// <summary>Handed back to IPlugin.ActivateSubItem when the host selects the page.</summary>
        public Guid Guid { get; private set; }
    }

    /// <summary>A plug-in of the console host: a control the host shows, with its captions and pages.</summary>
    public interface IPlugin
    {
        string Caption { get; }

        string GroupCaption { get; }

        Icon CaptionIcon { get; }

        int Group { get; }

        int SubIndex { get; }

        bool HasTrayMenu { get; }

        void AddTrayMenu(MenuItem itm);

        PluginType Plugin { get; }

        List<SubItem> SubItems { get; }

        void ActivateSubItem(Guid guid);

        bool CanClose();

        bool Initialize();

        object SendMessage(PluginMsg Msg);

        INOAHConsoleObject NOAHConsoleObject { get; set; }
    }
}

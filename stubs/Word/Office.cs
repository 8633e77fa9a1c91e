// Stand-in for Office's command bars (Microsoft.Office.Core) as Word hands them out: Word is the
// host of the add-in and is not on this machine. Only the members the library calls are here.
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoControlType
    {
        msoControlCustom = 0,
        msoControlButton = 1
    }

    public class CommandBars : List<CommandBar>
    {
    }

    /// <summary>
    /// Bars start hidden.
    /// </summary>
    public class CommandBar
    {
        private List<CommandBarControl> _listControls = new List<CommandBarControl>();

        public bool Visible { get; set; }

        public List<CommandBarControl> Controls
        {
            get { return this._listControls; }
        }
    }

    public class CommandBarControl
    {
        public virtual MsoControlType Type
        {
            get { return MsoControlType.msoControlCustom; }
        }
    }

    public class CommandBarButton : CommandBarControl
    {
        public override MsoControlType Type
        {
            get { return MsoControlType.msoControlButton; }
        }

        public int FaceId { get; set; }

        /// <summary>
        /// Puts the face on the clipboard. Word's face art is not here, so the face is a blank
        /// 16x16 bitmap.
        /// </summary>
        public void CopyFace()
        {
            System.Windows.Forms.Clipboard.SetImage(new System.Drawing.Bitmap(16, 16));
        }
    }
}

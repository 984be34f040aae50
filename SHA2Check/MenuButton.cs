using System;
using System.Drawing;
using System.Windows.Forms;

namespace SHA2Check
{
    /// <summary>
    /// Tlačítko, které po kliknutí otevře pod sebou svoje menu.
    /// </summary>
    public class MenuButton : Button
    {
        public ContextMenuStrip Menu { get; set; }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Menu?.Show(this, new Point(0, Height));
        }
    }
}

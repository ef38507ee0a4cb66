using System;
using System.Windows.Forms;

namespace riseandshine {
    static class Program {
        /// <summary>
        /// The program's start: runs the main window.
        /// </summary>
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.Run(new mainForm());
        }
    }
}

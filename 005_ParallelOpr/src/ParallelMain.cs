/*
 * Picks the window to open from the first command-line argument: "-C" in any case opens
 * frmOprClient, "-T" opens frmTest, and any other argument or none opens the frmParaOpr server
 * form.
 */
namespace ParallelOpr {
    using System;
    using System.Windows.Forms;
    public class ParallelMain {
        [STAThread]
        static void Main(string[] strArgs) {
            if(strArgs.Length>0) {
                if(strArgs[0].ToUpper().Equals("-C")==true) {
                    Application.Run(new frmOprClient());
                }
                else
                if(strArgs[0].ToUpper().Equals("-T")==true) {
                    Application.Run(new frmTest());
                }
                else {
                    Application.Run(new frmParaOpr());
                }
            }
            else {
                Application.Run(new frmParaOpr());
            }
        }
	}
}

/*
 * Starts the Windows Forms app and opens FrmEnviarEmail with the user, cnpj and config folder
 * taken from the command line, plus an optional attachment path; with fewer than three arguments
 * it only shows the usage message.
 */
using System;
using System.Windows.Forms;

namespace EnviarEmail
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // A fourth argument is passed on as the attachment, and any arguments after it are
            // ignored.
            if (args.Length < 3)
                MessageBox.Show("Uso: EnviarEmail.exe USUARIO CNPJ PASTACONFIG [ANEXO]", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            else if(args.Length == 3)
                Application.Run(new FrmEnviarEmail(args[0],args[1],args[2]));
            else
                Application.Run(new FrmEnviarEmail(args[0], args[1], args[2],args[3]));
        }
    }
}

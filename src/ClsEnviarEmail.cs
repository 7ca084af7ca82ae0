/*
 * Collects recipient, subject, body and attachment from a form, checks them, and hands them to
 * ClsConfigEmail, which loads the SMTP settings and sends the message. The constructor builds that
 * settings object from user, cnpj and base folder, and the configuration methods pass straight
 * through to it. CarregaDadosTela must run before EnviarEmail or TransmiteEmail, because
 * validation reads the fields it sets. Each send path validates first and reports any problems in
 * a message box.
 */
using System;
using EnviarEmail.config;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace EnviarEmail
{
    public class ClsEnviarEmail
    {
        /// <summary>
        /// Owns the settings file for this user and cnpj; every configuration and send call goes
        /// through it.
        /// </summary>
        private config.ClsConfigEmail config;
        private string destinatario;
        private string mensagem;
        private string assunto;
        private string caminhoAnexo;
        private string caminhoConfig;

        public ClsEnviarEmail(string user, string cnpj, string caminhoConfigCobol) 
        {
            config = new config.ClsConfigEmail(user, cnpj, caminhoConfigCobol);
        }

        /// <summary>
        /// Returns the saved sender address, or an empty string when no settings file exists yet,
        /// without opening any dialog.
        /// </summary>
        public string VerificaConfiguracaoEmail()
        {
            return config.VerificaEmailConfiguracao();
        }

        public void CriaConfiguracaoEmail()
        {
            config.criaArquivoConfiguracao();
        }

        public void EditaConfiguracaoEmail()
        {
            config.EditaArquivoConfiguracao();
        }

        /// <summary>
        /// Only stores the values; nothing is checked until ValidarCampos runs while sending.
        /// </summary>
        public void CarregaDadosTela(string destinatario, string assunto, string mensagem, string caminhoAnexo)
        {
            
            this.destinatario = destinatario;
            this.assunto = assunto;
            this.mensagem = mensagem;
            this.caminhoAnexo = caminhoAnexo;
        }

        /// <summary>
        /// Discards the send result, so callers that need success or failure should call
        /// TransmiteEmail instead.
        /// </summary>
        public void EnviarEmail()
        {
            if (ValidarCampos())
            {
                TransmiteEmail();
            }
        }

        /// <summary>
        /// Returns true only when the fields validate and ClsConfigEmail.TransmiteEmail reports the
        /// message as sent; a validation failure and a send error both give false after a message
        /// box.
        /// </summary>
        public bool TransmiteEmail()
        {
            if (ValidarCampos())
            {
                if (config.TransmiteEmail(destinatario, assunto, mensagem, caminhoAnexo))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Gathers every problem into one string so they are all shown together; an empty subject
        /// or body is filled with a default rather than counted as an error, while an empty
        /// recipient or attachment path is an error.
        /// </summary>
        private bool ValidarCampos()
        {
            string erros = "";
            if (!string.IsNullOrEmpty(destinatario))
            {
                string[] dest = destinatario.TrimEnd(';').Split(';');

                foreach (string email in dest)
                {
                    if (!ValidarEmail(email))
                    {
                        erros += string.Format("\nDestinatario {0} inválido", email);
                    }
                }
            }

            if (string.IsNullOrEmpty(destinatario)) { erros = "\nDestinatário"; }
            // The defaults are written back into the fields, so the send that follows uses them.
            if (string.IsNullOrEmpty(mensagem)) { mensagem = "Este email foi enviado manualmente a partir do sistema da Tallerex Informática Empresarial."; }
            if (string.IsNullOrEmpty(assunto)) { assunto = "[Tallerex] Email enviado manualmente via Sistema"; }
            if (string.IsNullOrEmpty(caminhoAnexo)) { erros += "\nAnexo"; }

            if (!string.IsNullOrWhiteSpace(erros.Trim()))
            {
                MessageBox.Show("Os seguintes campos apresentam erro: \n" + erros, "Erro!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private bool ValidarEmail(string email)
        {
            Regex regex = new Regex(@"^[A-Za-z0-9](([_\.\-]?[a-zA-Z0-9]+)*)@([A-Za-z0-9]+)(([\.\-]?[a-zA-Z0-9]+)*)\.([A-Za-z]{2,})$");

            if (regex.IsMatch(email))
            {
                return true;
            }
            
                return false;
        }
    }
}

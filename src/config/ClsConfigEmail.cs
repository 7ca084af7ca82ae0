/*
 * Keeps one user's SMTP settings in an XML file, loads them into public fields, opens
 * FrmConfigEmail to create or edit them, and sends mail with SmtpClient. The constructor makes
 * sure the settings folder exists and builds the file path. Sending first calls
 * VerificaArquivoConfiguracao, which loads the file or, when it is missing, prompts the user to
 * create it before the client is built. The password is stored encrypted in the file and held as
 * plain text in senhaEmail.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace EnviarEmail.config
{
    public class ClsConfigEmail:ClsConfig
    {
        public string configEmail = "config-email.xml";
        public string usuarioEmail;
        public string senhaEmail;
        public string servidorEmail;
        public string portaEmail;
        public string emailEmail;
        public int conSSL;
        public int lembrarsenha;
        public string assuntoEmail;
        public string corpoEmail;
        public List<string> ccEmail;

        public string cnpj;
        public string usuario;
        public string caminhoConfigCobol;

        public ClsConfigEmail(string usuario, string cnpj, string caminhoConfigCobol)
        {
            this.usuario = usuario;
            this.cnpj = cnpj;
            this.caminhoConfigCobol = caminhoConfigCobol;
            // If the folder cannot be created, the error is shown in a message box and
            // construction still completes.
            VerificaExistenciaDiretorioConfiguracao();
            // No separator is added after caminhoConfigCobol, so it must end in a backslash:
            // "C:\sis\", cnpj "123" and user "ana" give
            // "C:\sis\config-email\123\ana_config-email.xml".
            nomeArquivo = caminhoConfigCobol + caminhoConfig + cnpj + "\\" + usuario + "_" + configEmail;
        }

        public bool VerificaExistenciaDiretorioConfiguracao()
        {
            try
            {
                if (!Directory.Exists(caminhoConfigCobol + caminhoConfig + cnpj))
                {
                    Directory.CreateDirectory(caminhoConfigCobol + caminhoConfig + cnpj);
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Erro na criação do diretório de configuração de email!\n" + e.Message, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Requires the file to exist and to contain every element read below; a missing element
        /// leaves SelectSingleNode returning null, and reading InnerText on it throws.
        /// </summary>
        public void CarregaXML()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(nomeArquivo);

            XmlNode nUsuario = doc.SelectSingleNode("/configEmail/usuario");
            usuarioEmail = nUsuario.InnerText;

            XmlNode nSenha = doc.SelectSingleNode("/configEmail/senha");
            // Reverses the encryption applied in SalvaXmlConfig, so both methods must use the same
            // key from ClsConfig.
            senhaEmail = decrypt(nSenha.InnerText);

            XmlNode nServidor = doc.SelectSingleNode("/configEmail/servidor");
            servidorEmail = nServidor.InnerText;

            XmlNode nPorta = doc.SelectSingleNode("/configEmail/porta");
            portaEmail = nPorta.InnerText;

            XmlNode nEmail = doc.SelectSingleNode("/configEmail/email");
            emailEmail = nEmail.InnerText;

            XmlNode nSSL = doc.SelectSingleNode("/configEmail/conssl");
            // Any text other than "1", including an empty value, is read as off (0).
            if (nSSL.InnerText == "1")
                conSSL = 1;
            else
                conSSL = 0;

            XmlNode nLembrarSenha = doc.SelectSingleNode("/configEmail/lembrarsenha");
            if (nLembrarSenha.InnerText == "1")
                lembrarsenha = 1;
            else
                lembrarsenha = 0;
        }

        /// <summary>
        /// Returns true once settings are loaded; when the file is missing, it opens the creation
        /// dialog, and that path comes back here to load the newly saved file.
        /// </summary>
        public bool VerificaArquivoConfiguracao()
        {
            if (File.Exists(nomeArquivo))
            {
                CarregaXML();
                return true;
            }
            else
            {
                if (!criaArquivoConfiguracao())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the whole file just to return the sender address; an empty string means nothing
        /// has been configured yet.
        /// </summary>
        public string VerificaEmailConfiguracao()
        {
            if (File.Exists(nomeArquivo))
            {
                CarregaXML();
                return emailEmail;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// After the dialog closes, the values it exposes are passed to SalvaXmlConfig.
        /// </summary>
        public bool criaArquivoConfiguracao()
        {
            {
                FrmConfigEmail tela = new FrmConfigEmail(cnpj, usuario, caminhoConfigCobol);
                tela.ShowDialog();
                SalvaXmlConfig(tela.nomeuser, tela.senha, tela.servidor, tela.porta, tela.enderecoemail, tela.conssl, tela.lembrarsenha);
                // File.Exists is checked first, so when nothing was written the method returns
                // false instead of calling VerificaArquivoConfiguracao, which would open the
                // dialog again.
                return File.Exists(nomeArquivo) && VerificaArquivoConfiguracao();
            }
        }

        /// <summary>
        /// With no file yet, this falls back to the creation flow; otherwise it opens the dialog in
        /// edit mode.
        /// </summary>
        public bool EditaArquivoConfiguracao()
        {
            {
                if (!File.Exists(nomeArquivo))
                    return criaArquivoConfiguracao();
                FrmConfigEmail tela = new FrmConfigEmail(cnpj, usuario, caminhoConfigCobol, true);
                tela.ShowDialog();
                // Reloads from disk after the dialog closes, so the fields match the file as it
                // now stands.
                return VerificaArquivoConfiguracao();
            }
        }

        /// <summary>
        /// Does nothing when the settings folder cannot be created; otherwise it updates the
        /// in-memory fields and overwrites the whole file.
        /// </summary>
        public void SalvaXmlConfig(string usuarioEmail, string senhaEmail, string servidorEmail, string portaEmail, string emailEmail, int conSsl,int lembrarsenha)
        {
            if (VerificaExistenciaDiretorioConfiguracao())
            {
                this.usuarioEmail = usuarioEmail;
                this.senhaEmail = senhaEmail;
                this.servidorEmail = servidorEmail;
                this.portaEmail = portaEmail;
                this.emailEmail = emailEmail;
                conSSL = conSsl;

                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("configEmail");
                XmlElement servidor = doc.CreateElement("servidor");
                XmlElement porta = doc.CreateElement("porta");
                XmlElement usuario = doc.CreateElement("usuario");
                XmlElement senha = doc.CreateElement("senha");
                XmlElement email = doc.CreateElement("email");
                XmlElement ssl = doc.CreateElement("conssl");
                XmlElement lembrarSenha = doc.CreateElement("lembrarsenha");

                servidor.InnerText = servidorEmail;
                porta.InnerText = portaEmail;
                usuario.InnerText = usuarioEmail;
                // Only the password is encrypted; the other settings are written as plain text.
                senha.InnerText = encrypt(senhaEmail);
                email.InnerText = emailEmail;
                ssl.InnerText = conSsl.ToString();
                lembrarSenha.InnerText = lembrarsenha.ToString();

                root.AppendChild(servidor);
                root.AppendChild(porta);
                root.AppendChild(usuario);
                root.AppendChild(senha);
                root.AppendChild(email);
                root.AppendChild(ssl);
                root.AppendChild(lembrarSenha);
                doc.AppendChild(root);

                // CarregaXML reads elements by path, so the order in which they were appended does
                // not matter when loading.
                doc.Save(nomeArquivo);
            }
        }

        public bool TransmiteEmail(string destinatario, string assunto, string mensagem, string anexo)
        {
            char[] delimiterChars = { ';' };
            string[] destinatarios = destinatario.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
            string[] anexos = anexo.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);

            // Settings are loaded, or created through the dialog, before the client is built,
            // because the server, port, credentials and sender all come from these fields.
            if (VerificaArquivoConfiguracao())
            {
                try
                {
                    //Declaração de Credêncioais do Usuário
                    using SmtpClient SmtpServer = new SmtpClient(servidorEmail, Convert.ToInt32(portaEmail));
                    SmtpServer.DeliveryMethod = SmtpDeliveryMethod.Network;
                    SmtpServer.UseDefaultCredentials = false;
                    // The file stores 1 for SSL; any other value turns SSL off.
                    SmtpServer.EnableSsl = (conSSL == 1) ? true : false;

                    SmtpServer.Credentials = new NetworkCredential(usuarioEmail, senhaEmail);
                    // SmtpClient.Timeout is in milliseconds, so 10000000 is about 2.8 hours.
                    SmtpServer.Timeout = 10000000;
                    
                    //Pretencente (quem está enviando)
                    MailAddress pertencente = new MailAddress(emailEmail);

                    //Declaração da Mensagem
                    using MailMessage mail = new MailMessage();
                    mail.From = pertencente;
                    if (destinatarios.Length > 1)
                    {
                        foreach (string dest in destinatarios)
                        {
                            MailAddress p = new MailAddress(dest);
                            mail.To.Add(dest);
                        }
                    }
                    else
                    {
                        // With exactly one entry, it is parsed as a MailAddress; an input made
                        // only of semicolons leaves the array empty, and the
                        // IndexOutOfRangeException this throws is handled by the catch below,
                        // which returns false.
                        MailAddress p = new MailAddress(destinatarios[0]);
                        mail.To.Add(p);
                    }

                    mail.Subject = assunto;
                    mail.Body = mensagem;

                    // Each path is opened as an attachment; a path that is missing or cannot be
                    // read throws, and the error is reported below.
                    if (anexos.Length > 0)
                    {
                        foreach (string an in anexos)
                        {
                            mail.Attachments.Add(new Attachment(an));
                        }
                    }                 
                    // A bad port, a malformed address or a server rejection all throw and end in
                    // the catch; true is returned only when Send completes.
                    SmtpServer.Send(mail);
                }
                catch (Exception er)
                {
                    MessageBox.Show(string.Format("Erro na Transmissao do Email \n\n{0}\n{1}\n{2}\n{3}", er.Message, er.TargetSite, er.Source, er.Data), ""
                        , MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                return true;
            }
            else
                return false;
           
        }

        /// <summary>
        /// Sends a test message from the configured address to that same address using the current
        /// fields, so the settings must already be loaded or set; the outcome is shown in a message
        /// box and returned.
        /// </summary>
        public bool TestaConexão()
        {
            try
            {
                SmtpClient SmtpServer = new SmtpClient(servidorEmail, int.Parse(portaEmail));
                SmtpServer.Credentials = new NetworkCredential(usuarioEmail, senhaEmail);
                MailAddress pertencente = new MailAddress(emailEmail);
                MailAddress para = new MailAddress(emailEmail);
                MailMessage mail = new MailMessage(pertencente, para);
                SmtpServer.EnableSsl = (conSSL == 1) ? true : false;
                mail.Subject = "Teste de Conexao usuario - " + emailEmail;
                mail.Body = "Teste de Conexao - Desconsidere este email";
                //Transmite
                SmtpServer.Send(mail);
                MessageBox.Show("Conexao efetuada com sucesso", "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            catch (Exception er)
            {
                MessageBox.Show("Erro na Transmissao do Email \n" + er.Message, "Falhou", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}

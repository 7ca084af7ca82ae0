/*
 * Drives the real program end to end through its forms with Tela and checks the account files it
 * leaves on disk. Each step handed to Tela.Conduzir gets the top visible window and is retried on
 * the next tick until it returns true, so a step that tests the window type simply waits for that
 * window. Accounts are written either through the configuration screen or directly with Conta.
 * Sending tests run a local aiosmtpd, and an account pointed at a free, unused port forces a
 * transmission failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using EnviarEmail.config;
using Xunit;

namespace EnviarEmail.Tests
{
    public class EnviarEmailTests
    {
        const string Cnpj = "12345678000199";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own empty temp folder
        /// and no account files are shared. The trailing separator is needed because the helpers
        /// join paths with plus signs.
        /// </summary>
        readonly string pasta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        string Arquivo(string usuario)
        {
            // Where the tests expect an account to be stored, for example
            // pasta/config-email/12345678000199/joao_config-email.xml.
            return pasta + "config-email/" + Cnpj + "/" + usuario + "_config-email.xml";
        }

        string Valor(string usuario, string campo)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Arquivo(usuario));
            return doc.SelectSingleNode("/configEmail/" + campo).InnerText;
        }

        void Conta(string usuario, string porta)
        {
            // Writes an account without opening any screen; the edit test expects such an account
            // to show SSL off and the remember-password box checked.
            new ClsConfigEmail(usuario, Cnpj, pasta).SalvaXmlConfig(usuario + "@exemplo.com", "segredo", "127.0.0.1", porta, usuario + "@exemplo.com", 0, 1);
        }

        /// <summary>
        /// Takes name and value pairs and always returns true, so it can be chained with &amp;&amp;
        /// inside a step.
        /// </summary>
        static bool Preencher(Form f, params string[] camposValores)
        {
            for (int i = 0; i < camposValores.Length; i += 2)
            {
                Tela.Campo<Control>(f, camposValores[i]).Text = camposValores[i + 1];
            }
            return true;
        }

        [Fact]
        public void PrimeiraExecucaoPedeAContaESalvaComSenhaCifrada()
        {
            string anexo = pasta + "rel.txt";
            string de = null, anexoNaTela = null;
            bool habilitada = false, nadaSalvoComErro = false;

            // Steps: Save on the empty first-run form must raise the field error and write
            // nothing, then the fields are filled, SSL is unchecked and Save is pressed, and
            // finally the main window must appear with the new sender and the attachment from the
            // command line.
            Tela.Conduzir(() => Tela.Programa("joao", Cnpj, pasta, anexo),
                f => Tela.Clicar<FrmConfigEmail>(f, "btnSalvar"),
                f => { nadaSalvoComErro = !File.Exists(Arquivo("joao")); return Tela.Caixa(f, "Os seguintes campos apresentam erro"); },
                f => f is FrmConfigEmail && Preencher(f, "txtNome", "Joao", "txtemail", "joao@exemplo.com", "txtuser", "joao@exemplo.com",
                    "mskSenha", "segredo", "txtservidor", "127.0.0.1", "txtporta", "2525"),
                f => { Tela.Campo<CheckBox>(f, "ckbSSL").Checked = false; return Tela.Clicar<FrmConfigEmail>(f, "btnSalvar"); },
                f =>
                {
                    if (!(f is FrmEnviarEmail)) return false;
                    de = Tela.Campo<TextBox>(f, "txtDe").Text;
                    anexoNaTela = Tela.Campo<TextBox>(f, "txtAnexo").Text;
                    habilitada = f.Enabled;
                    f.Close();
                    return true;
                });

            Assert.True(nadaSalvoComErro);
            Assert.Equal("joao@exemplo.com", de);
            Assert.Equal(anexo, anexoNaTela);
            // The main window has to be usable again after the modal configuration form closes.
            Assert.True(habilitada, "a janela principal ficou desabilitada depois da configuração");
            Assert.Equal("127.0.0.1", Valor("joao", "servidor"));
            Assert.Equal("2525", Valor("joao", "porta"));
            Assert.Equal("0", Valor("joao", "conssl"));
            // The password field is stored non-empty, the plain password appears nowhere in the
            // file, and a fresh reader gets it back: a round trip through the cipher.
            Assert.NotEqual("", Valor("joao", "senha"));
            Assert.DoesNotContain("segredo", File.ReadAllText(Arquivo("joao")));
            ClsConfigEmail lida = new ClsConfigEmail("joao", Cnpj, pasta);
            lida.CarregaXML();
            Assert.Equal("segredo", lida.senhaEmail);
        }

        [Fact]
        public void PrimeiraExecucaoCanceladaAbreAJanelaSemRemetente()
        {
            string de = null;

            Tela.Conduzir(() => Tela.Programa("joao", Cnpj, pasta),
                f => Tela.Clicar<FrmConfigEmail>(f, "btnCancelar"),
                f => { if (!(f is FrmEnviarEmail)) return false; de = Tela.Campo<TextBox>(f, "txtDe").Text; f.Close(); return true; });

            Assert.Equal("", de);
            // Valor loads the file, so even a cancelled first run leaves an account file, with an
            // empty password.
            Assert.Equal("", Valor("joao", "senha"));
        }

        [Fact]
        public void InicioComErroAvisaSemTravar()
        {
            // With only two arguments the program shows a usage message and nothing else.
            Tela.Conduzir(() => Tela.Programa("joao", Cnpj), f => Tela.Caixa(f, "Uso: EnviarEmail.exe"));

            // Um arquivo no lugar da pasta: a conta não pode ser salva e a tela de configuração não volta sozinha.
            Directory.CreateDirectory(pasta);
            // A plain file where a directory is expected makes creating the configuration folder
            // fail.
            File.WriteAllText(pasta + "arquivo", "");
            Func<Form, bool> erroNaPasta = f => Tela.Caixa(f, "Erro na criação do diretório de configuração de email!");
            // The error appears twice before the configuration form, then again after each Cancel
            // and before each new form; the form never reopens by itself, and the main window
            // still opens and closes.
            Tela.Conduzir(() => Tela.Programa("joao", Cnpj, pasta + "arquivo/"),
                erroNaPasta, erroNaPasta,
                f => Tela.Clicar<FrmConfigEmail>(f, "btnCancelar"), erroNaPasta,
                f => Tela.Clicar<FrmEnviarEmail>(f, "btnConfigurar"), erroNaPasta,
                f => Tela.Clicar<FrmConfigEmail>(f, "btnCancelar"), erroNaPasta,
                f => Tela.Clicar<FrmEnviarEmail>(f, "btnCancelar"));
        }

        [Fact]
        public void EditarMostraOSalvoEGravaOQueMudou()
        {
            // A saved account makes Configure open the form filled with its values.
            Conta("joao", "2525");
            string senha = null, de = null;
            bool? ssl = null, lembrar = null;
            bool habilitada = false;
            // File bytes are taken before and after the Escape edit to prove that Escape writes
            // nothing.
            byte[] antesDoEscape = null, depoisDoEscape = null;

            Tela.Conduzir(() => Tela.Programa("joao", Cnpj, pasta),
                f => Tela.Clicar<FrmEnviarEmail>(f, "btnConfigurar"),
                f =>
                {
                    if (!(f is FrmConfigEmail)) return false;
                    senha = Tela.Campo<MaskedTextBox>(f, "mskSenha").Text;
                    ssl = Tela.Campo<CheckBox>(f, "ckbSSL").Checked;
                    lembrar = Tela.Campo<CheckBox>(f, "ckbSenha").Checked;
                    Preencher(f, "txtservidor", "localhost", "txtemail", "joao.silva@exemplo.com");
                    return Tela.Clicar<FrmConfigEmail>(f, "btnSalvar");
                },
                f =>
                {
                    if (!(f is FrmEnviarEmail)) return false;
                    de = Tela.Campo<TextBox>(f, "txtDe").Text;
                    habilitada = f.Enabled;
                    antesDoEscape = File.ReadAllBytes(Arquivo("joao"));
                    return Tela.Clicar<FrmEnviarEmail>(f, "btnConfigurar");
                },
                f => f is FrmConfigEmail && Preencher(f, "txtservidor", "outro.exemplo.com") && Tela.Tecla(f, "txtservidor", Keys.Escape),
                f =>
                {
                    if (!(f is FrmEnviarEmail)) return false;
                    // With &= the flag stays true only if the window was enabled after both edits.
                    habilitada &= f.Enabled;
                    depoisDoEscape = File.ReadAllBytes(Arquivo("joao"));
                    return Tela.Clicar<FrmEnviarEmail>(f, "btnConfigurar");
                },
                f => f is FrmConfigEmail && Preencher(f, "txtporta", "2626") && Tela.Tecla(f, "txtporta", Keys.Return),
                f => { if (!(f is FrmEnviarEmail)) return false; f.Close(); return true; });

            Assert.Equal("segredo", senha);
            Assert.False(ssl);
            Assert.True(lembrar);
            Assert.Equal("joao.silva@exemplo.com", de);
            Assert.True(habilitada, "a janela principal ficou desabilitada depois da edição");
            Assert.Equal("localhost", Valor("joao", "servidor"));
            Assert.Equal("2626", Valor("joao", "porta"));
            Assert.Equal("0", Valor("joao", "conssl"));
            Assert.Equal(antesDoEscape, depoisDoEscape);
            ClsConfigEmail lida = new ClsConfigEmail("joao", Cnpj, pasta);
            lida.CarregaXML();
            Assert.Equal("segredo", lida.senhaEmail);
        }

        [Fact]
        public void TestarContaEnviaParaAPropriaConta()
        {
            // Disposing the server kills the aiosmtpd process even when an assertion fails.
            using (ServidorSmtp servidor = new ServidorSmtp())
            {
                ClsEnviarEmail enviar = new ClsEnviarEmail("joao", Cnpj, pasta);
                // Both accounts are written after enviar is built, so each edit works from the
                // file as it is at that moment: first a live port, then a dead one.
                Conta("joao", servidor.Porta);
                Tela.Conduzir(enviar.EditaConfiguracaoEmail,
                    f => Tela.Clicar<FrmConfigEmail>(f, "btnTestaConexao"),
                    f => Tela.Caixa(f, "Conexao efetuada com sucesso"),
                    f => Tela.Clicar<FrmConfigEmail>(f, "btnCancelar"));

                Conta("joao", ServidorSmtp.PortaLivre());
                Tela.Conduzir(enviar.EditaConfiguracaoEmail,
                    f => Tela.Clicar<FrmConfigEmail>(f, "btnTestaConexao"),
                    f => Tela.Caixa(f, "Erro na Transmissao do Email"),
                    f => Tela.Clicar<FrmConfigEmail>(f, "btnCancelar"));

                // Exactly one message: the test against the dead port delivered nothing.
                string mensagem = Assert.Single(servidor.Mensagens());
                // The test message goes from the account to its own address, with that address in
                // the subject.
                Assert.Contains("Subject: Teste de Conexao usuario - joao@exemplo.com", mensagem);
                Assert.Contains("X-RcptTo: joao@exemplo.com", mensagem);
            }
        }

        [Fact]
        public void EnviarMandaOAnexoATodosOsDestinatarios()
        {
            string anexo = pasta + "rel.txt";
            Directory.CreateDirectory(pasta);
            File.WriteAllText(anexo, "relatorio do mes");
            using (ServidorSmtp servidor = new ServidorSmtp())
            {
                Conta("joao", servidor.Porta);
                // Steps: an invalid recipient is refused, an empty attachment is refused with a
                // message mentioning Anexo, then a valid send succeeds and the window closes by
                // itself, so no closing step follows.
                Tela.Conduzir(() => Tela.Programa("joao", Cnpj, pasta, anexo),
                    f => f is FrmEnviarEmail && Preencher(f, "txtPara", "a@exemplo.com;invalido") && Tela.Clicar<FrmEnviarEmail>(f, "btnEnviar"),
                    f => Tela.Caixa(f, "Destinatario invalido"),
                    f => f is FrmEnviarEmail && Preencher(f, "txtPara", "a@exemplo.com;b@exemplo.com", "txtAnexo", "") && Tela.Clicar<FrmEnviarEmail>(f, "btnEnviar"),
                    f => Tela.Caixa(f, "Anexo"),
                    f => f is FrmEnviarEmail && Preencher(f, "txtAnexo", anexo, "txtMensagem", "Total {1} itens") && Tela.Clicar<FrmEnviarEmail>(f, "btnEnviar"));

                // maria's account points at a dead port: the failure keeps the window open until
                // Cancel.
                Conta("maria", ServidorSmtp.PortaLivre());
                Tela.Conduzir(() => Tela.Programa("maria", Cnpj, pasta, anexo),
                    f => f is FrmEnviarEmail && Preencher(f, "txtPara", "a@exemplo.com") && Tela.Clicar<FrmEnviarEmail>(f, "btnEnviar"),
                    f => Tela.Caixa(f, "Erro na Transmissao do Email"),
                    f => Tela.Clicar<FrmEnviarEmail>(f, "btnCancelar"));

                // A single message means the refused and failed attempts sent nothing.
                string mensagem = Assert.Single(servidor.Mensagens());
                // aiosmtpd's Mailbox handler records the envelope recipients in this header, so
                // both addresses went in one message.
                Assert.Contains("X-RcptTo: a@exemplo.com, b@exemplo.com", mensagem);
                Assert.Contains("Email enviado manualmente via Sistema", mensagem);
                // Braces in the user's text arrive as typed.
                Assert.Contains("Total {1} itens", mensagem);
                Assert.Contains("filename=rel.txt", mensagem);
                // The attachment travels Base64-encoded under its file name.
                Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(anexo)), mensagem);
            }
        }
    }
}

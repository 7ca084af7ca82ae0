using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace EnviarEmail.Tests
{
    /// <summary>
    /// Conduz as janelas do programa sob Xvfb: um Timer entrega a janela do topo a cada passo,
    /// e o passo devolve true quando fez sua parte. Os cliques vão pela fila de mensagens, para que
    /// as janelas modais que eles abrem rodem fora do Tick.
    /// </summary>
    static class Tela
    {
        public static void Conduzir(Action abrir, params Func<Form, bool>[] passos)
        {
            int atual = 0;
            bool esgotado = false;
            DateTime limite = DateTime.Now.AddSeconds(30);
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form[] abertas = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray();
                if (DateTime.Now > limite)
                {
                    esgotado = true;
                    if (abertas.Length > 0) abertas.Last().Dispose();
                }
                else if (abertas.Length > 0 && atual < passos.Length && passos[atual](abertas.Last()))
                {
                    atual++;
                }
            };
            timer.Start();
            try { abrir(); }
            finally { timer.Dispose(); }
            Assert.False(esgotado, "janela esperada no passo " + atual + " não apareceu ou não fechou");
            Assert.Equal(passos.Length, atual);
        }

        public static void Programa(params string[] args)
        {
            typeof(FrmEnviarEmail).Assembly.GetType("EnviarEmail.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
        }

        public static T Campo<T>(Form f, string nome) where T : Control
        {
            return (T)f.Controls.Find(nome, true)[0];
        }

        /// <summary>Clica no botão se a janela do topo é a esperada.</summary>
        public static bool Clicar<T>(Form f, string botao) where T : Form
        {
            if (!(f is T)) return false;
            f.BeginInvoke((Action)(() => Campo<Button>(f, botao).PerformClick()));
            return true;
        }

        // A tecla chega ao campo como o teclado a entregaria: pelo evento KeyPress do controle.
        public static bool Tecla(Form f, string campo, Keys tecla)
        {
            Control c = Campo<Control>(f, campo);
            MethodInfo onKeyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic);
            f.BeginInvoke((Action)(() => onKeyPress.Invoke(c, new object[] { new KeyPressEventArgs((char)tecla) })));
            return true;
        }

        /// <summary>Fecha a MessageBox do topo se o seu texto contém o trecho.</summary>
        public static bool Caixa(Form f, string trecho)
        {
            FieldInfo texto = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (texto == null || !((string)texto.GetValue(f)).Contains(trecho)) return false;
            f.Close();
            return true;
        }
    }

    /// <summary>O aiosmtpd do Debian gravando cada mensagem num Maildir.</summary>
    sealed class ServidorSmtp : IDisposable
    {
        public readonly string Porta = PortaLivre();
        private readonly string maildir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Process processo;

        public ServidorSmtp()
        {
            processo = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m aiosmtpd -n -l 127.0.0.1:" + Porta + " -c aiosmtpd.handlers.Mailbox " + maildir) { UseShellExecute = false });
            for (int i = 0; ; i++)
            {
                try { new TcpClient("127.0.0.1", int.Parse(Porta)).Close(); return; }
                catch (SocketException) when (i < 100) { System.Threading.Thread.Sleep(100); }
            }
        }

        public string[] Mensagens()
        {
            string novas = Path.Combine(maildir, "new");
            return Directory.Exists(novas) ? Directory.GetFiles(novas).Select(File.ReadAllText).ToArray() : new string[0];
        }

        public static string PortaLivre()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            string porta = ((IPEndPoint)l.LocalEndpoint).Port.ToString();
            l.Stop();
            return porta;
        }

        public void Dispose()
        {
            processo.Kill();
            processo.WaitForExit();
        }
    }
}

/*
 * Main send window: every mail action goes through the single ClsEnviarEmail built in the
 * constructor from the user, CNPJ and configuration path. On Load the form asks that object for
 * the saved sender address and, when it is empty, has it create an account first. The Configure
 * button edits the account and rereads the address. Send hands the four text boxes to the object
 * and then transmits, and the form closes only when transmission returns true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EnviarEmail
{
    /// <summary>
    /// Janela principal: mostra a conta de envio do usuário e CNPJ e envia a mensagem com os anexos.
    /// </summary>
    public class FrmEnviarEmail : Form
    {
        private ClsEnviarEmail enviarEmail;

        private IContainer components;
        private Panel panel1;
        private Label label2;
        private Label label1;
        private Panel panel2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private TextBox txtDe;
        private TextBox txtPara;
        private TextBox txtAssunto;
        private TextBox txtMensagem;
        private TextBox txtAnexo;
        private Button btnConfigurar;
        private Button btnEnviar;
        private Button btnCancelar;
        private ToolTip tooltip;

        public FrmEnviarEmail(string usuario, string cnpj, string caminhoConfigCobol)
        {
            // Built before InitializeComponent, so it already exists when the Load and click
            // handlers use it.
            enviarEmail = new ClsEnviarEmail(usuario, cnpj, caminhoConfigCobol);

            InitializeComponent();
        }

        /// <summary>
        /// Chains to the first constructor so that txtAnexo exists before the attachment path is
        /// put in it; the path is not checked here.
        /// </summary>
        public FrmEnviarEmail(string usuario, string cnpj, string caminhoConfigCobol, string caminhoAnexo)
            : this(usuario, cnpj, caminhoConfigCobol)
        {
            txtAnexo.Text = caminhoAnexo;
        }

        private void FrmEnviarEmail_Load(object sender, EventArgs e)
        {
            // Sem conta salva para o usuário e CNPJ, a tela de configuração abre antes.
            if (enviarEmail.VerificaConfiguracaoEmail() == "")
            {
                enviarEmail.CriaConfiguracaoEmail();
            }
            // Read again rather than reused: if account creation is cancelled, the address stays
            // empty and From shows nothing.
            txtDe.Text = enviarEmail.VerificaConfiguracaoEmail();
        }

        private void btnConfigurar_Click(object sender, EventArgs e)
        {
            enviarEmail.EditaConfiguracaoEmail();
            txtDe.Text = enviarEmail.VerificaConfiguracaoEmail();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // The current recipient, subject, message and attachment text are copied on every
            // click, so a retry after a rejected send uses the edited fields.
            enviarEmail.CarregaDadosTela(txtPara.Text, txtAssunto.Text, txtMensagem.Text, txtAnexo.Text);

            // Os erros de validação e de transmissão já aparecem em mensagens; a janela só fecha no sucesso.
            if (enviarEmail.TransmiteEmail())
            {
                this.Close();
            }
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.panel1 = new Panel();
            this.label2 = new Label();
            this.label1 = new Label();
            this.panel2 = new Panel();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.txtDe = new TextBox();
            this.txtPara = new TextBox();
            this.txtAssunto = new TextBox();
            this.txtMensagem = new TextBox();
            this.txtAnexo = new TextBox();
            this.btnConfigurar = new Button();
            this.btnEnviar = new Button();
            this.btnCancelar = new Button();
            this.tooltip = new ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = SystemColors.ControlLightLight;
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new Point(2, 2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(943, 82);
            this.panel1.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Calibri", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(69, 41);
            this.label2.Name = "label2";
            this.label2.Size = new Size(511, 24);
            this.label2.TabIndex = 1;
            this.label2.Text = "Digite os destinatários, o assunto, a mensagem e os anexos.";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Calibri", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(3, 14);
            this.label1.Name = "label1";
            this.label1.Size = new Size(286, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "Enviar Email";
            // 
            // panel2
            // 
            this.panel2.BackColor = SystemColors.ControlText;
            this.panel2.Location = new Point(2, 84);
            this.panel2.Margin = new Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(944, 3);
            this.panel2.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 113);
            this.label3.Name = "label3";
            this.label3.Size = new Size(35, 20);
            this.label3.TabIndex = 2;
            this.label3.Text = "De:";
            // 
            // txtDe
            // 
            this.txtDe.Location = new Point(130, 110);
            this.txtDe.Name = "txtDe";
            this.txtDe.ReadOnly = true;
            this.txtDe.Size = new Size(600, 26);
            this.txtDe.TabIndex = 3;
            // 
            // btnConfigurar
            // 
            this.btnConfigurar.Location = new Point(745, 106);
            this.btnConfigurar.Name = "btnConfigurar";
            this.btnConfigurar.Size = new Size(170, 33);
            this.btnConfigurar.TabIndex = 4;
            this.btnConfigurar.Text = "Configurar Conta";
            this.btnConfigurar.UseVisualStyleBackColor = true;
            this.btnConfigurar.Click += new EventHandler(this.btnConfigurar_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(12, 148);
            this.label4.Name = "label4";
            this.label4.Size = new Size(45, 20);
            this.label4.TabIndex = 5;
            this.label4.Text = "Para:";
            // 
            // txtPara
            // 
            this.txtPara.Location = new Point(130, 145);
            this.txtPara.Name = "txtPara";
            this.txtPara.Size = new Size(785, 26);
            this.txtPara.TabIndex = 6;
            this.tooltip.SetToolTip(this.txtPara, "destinatarios separados por ;");
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(12, 183);
            this.label5.Name = "label5";
            this.label5.Size = new Size(69, 20);
            this.label5.TabIndex = 7;
            this.label5.Text = "Assunto:";
            // 
            // txtAssunto
            // 
            this.txtAssunto.Location = new Point(130, 180);
            this.txtAssunto.Name = "txtAssunto";
            this.txtAssunto.Size = new Size(785, 26);
            this.txtAssunto.TabIndex = 8;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(12, 218);
            this.label6.Name = "label6";
            this.label6.Size = new Size(82, 20);
            this.label6.TabIndex = 9;
            this.label6.Text = "Mensagem:";
            // 
            // txtMensagem
            // 
            this.txtMensagem.Location = new Point(130, 215);
            this.txtMensagem.Multiline = true;
            this.txtMensagem.Name = "txtMensagem";
            this.txtMensagem.ScrollBars = ScrollBars.Vertical;
            this.txtMensagem.Size = new Size(785, 150);
            this.txtMensagem.TabIndex = 10;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(12, 378);
            this.label7.Name = "label7";
            this.label7.Size = new Size(57, 20);
            this.label7.TabIndex = 11;
            this.label7.Text = "Anexo:";
            // 
            // txtAnexo
            // 
            this.txtAnexo.Location = new Point(130, 375);
            this.txtAnexo.Name = "txtAnexo";
            this.txtAnexo.Size = new Size(785, 26);
            this.txtAnexo.TabIndex = 12;
            this.tooltip.SetToolTip(this.txtAnexo, "arquivos separados por ;");
            // 
            // btnEnviar
            // 
            this.btnEnviar.Image = Properties.Resources.button_ok;
            this.btnEnviar.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnEnviar.Location = new Point(643, 426);
            this.btnEnviar.Name = "btnEnviar";
            this.btnEnviar.Size = new Size(133, 35);
            this.btnEnviar.TabIndex = 13;
            this.btnEnviar.Text = "Enviar";
            this.btnEnviar.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnEnviar.UseVisualStyleBackColor = true;
            this.btnEnviar.Click += new EventHandler(this.btnEnviar_Click);
            // 
            // btnCancelar
            // 
            this.btnCancelar.Image = Properties.Resources.button_cancel;
            this.btnCancelar.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnCancelar.Location = new Point(782, 426);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new Size(133, 35);
            this.btnCancelar.TabIndex = 14;
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Click += new EventHandler(this.btnCancelar_Click);
            // 
            // FrmEnviarEmail
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLight;
            this.ClientSize = new Size(927, 473);
            this.Controls.Add(this.btnCancelar);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.txtAnexo);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtMensagem);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtAssunto);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtPara);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnConfigurar);
            this.Controls.Add(this.txtDe);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.Name = "FrmEnviarEmail";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Enviar Email";
            this.Load += new EventHandler(this.FrmEnviarEmail_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

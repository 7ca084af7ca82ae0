/*
 * Shows a Windows Forms dialog for SMTP account settings and passes them to a ClsConfigEmail built
 * from the CNPJ, user and config path given to the constructor. The editing constructor fills the
 * controls from the saved XML, while the other one keeps the designer defaults. Save and Test both
 * validate the required boxes, copy the controls into the public fields through LerTela, then
 * write them with SalvaXmlConfig. Test then checks the connection, and Save closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnviarEmail.config;

namespace EnviarEmail.config
{
    public class FrmConfigEmail : Form
    {
        public ClsConfigEmail configEmail;

        /// <summary>
        /// LerTela fills these fields just before each save, and conssl and lembrarsenha hold 1 for
        /// a checked box and 0 otherwise.
        /// </summary>
        public string cnpj;
        public string usuario;
        public string nome;
        public string enderecoemail;
        public string nomeuser;
        public string senha;
        public string servidor;
        public string porta;
        public int conssl;
        public int lembrarsenha;

        private ClsConfig edicao;

        private IContainer components;
        private Panel panel1;
        private Label label2;
        private Label label1;
        private Panel panel2;
        private Label label3;
        private Label label4;
        private Label label5;
        private TextBox txtNome;
        private TextBox txtemail;
        private Label label6;
        private TextBox txtservidor;
        private Label label7;
        private TextBox txtporta;
        private Label label9;
        private Label label8;
        private TextBox txtuser;
        private Label label11;
        private Label label12;
        private Button btnTestaConexao;
        private CheckBox ckbSenha;
        private Label label13;
        private Label label14;
        private Button btnCancelar;
        private Button btnSalvar;
        private MaskedTextBox mskSenha;
        private CheckBox ckbSSL;
        private ToolTip tooltip;

        public FrmConfigEmail(string cnpj, string usuario, string caminhoConfigCobol)
        {
            configEmail = new ClsConfigEmail(usuario, cnpj, caminhoConfigCobol);
            this.usuario = usuario;
            this.cnpj = cnpj;

            InitializeComponent();
        }

        /// <summary>
        /// Any call to this overload loads the saved values, whatever the bool is.
        /// InitializeComponent must run first, because the boxes it fills are null until then.
        /// </summary>
        public FrmConfigEmail(string cnpj, string usuario, string caminhoConfigCobol, bool edicao)
        {
            configEmail = new ClsConfigEmail(usuario, cnpj, caminhoConfigCobol);
            this.usuario = usuario;
            this.cnpj = cnpj;

            InitializeComponent();

            PreencherTelaEdicao();
        }

        /// <summary>
        /// The XML is loaded first so the configEmail fields hold the saved values. The Nome box
        /// takes configEmail.usuario, not a separate display name.
        /// </summary>
        public void PreencherTelaEdicao()
        {
            configEmail.CarregaXML();

            txtNome.Text = configEmail.usuario;
            txtemail.Text = configEmail.emailEmail;
            txtuser.Text = configEmail.usuarioEmail;
            mskSenha.Text = configEmail.senhaEmail;
            txtservidor.Text = configEmail.servidorEmail;
            txtporta.Text = configEmail.portaEmail;
            // Both boxes show what was saved: 1 checks them and any other value unchecks them.
            ckbSSL.Checked = configEmail.conSSL == 1;
            ckbSenha.Checked = configEmail.lembrarsenha == 1;
        }

        private void btnTestaConexao_Click(object sender, EventArgs e)
        {
            if (ValidarCampos())
            {
                Salvar();
                // The settings are written before the test, so the check uses what is on screen
                // now.
                configEmail.TestaConexão();
            }
        }

        private void btnSalvar_Click(object sender, EventArgs e)
        {
            if (ValidarCampos())
            {
                Salvar();
                this.Close();
            }
        }

        private void Salvar()
        {
            LerTela();

            configEmail.SalvaXmlConfig(nomeuser, senha, servidor, porta, enderecoemail, conssl, lembrarsenha);
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Adds each empty required box to a list, one per line. For example, empty Nome and Porta
        /// give "\nNome\nPorta". The password is not checked, so it may be left blank.
        /// </summary>
        private bool ValidarCampos()
        {
            string faltou = "";

            if (String.IsNullOrEmpty(txtNome.Text))
            {
                faltou += "\nNome";
            }

            if (String.IsNullOrEmpty(txtemail.Text))
            {
                faltou += "\nEmail";
            }

            if (String.IsNullOrEmpty(txtporta.Text))
            {
                faltou += "\nPorta";
            }

            if (String.IsNullOrEmpty(txtservidor.Text))
            {
                faltou += "\nServidor";
            }

            if (String.IsNullOrEmpty(txtuser.Text))
            {
                faltou += "\nUsuário";
            }

            // faltou only has text when at least one box was empty, so any text means the check
            // failed.
            if (!String.IsNullOrWhiteSpace(faltou.Trim()))
            {
                MessageBox.Show("Os seguintes campos apresentam erro: \n" + faltou, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        private void LerTela()
        {
            nome = txtNome.Text;
            enderecoemail = txtemail.Text;
            servidor = txtservidor.Text;
            porta = txtporta.Text;
            nomeuser = txtuser.Text;
            senha = mskSenha.Text;
            conssl = ckbSSL.Checked ? 1 : 0 ;
            lembrarsenha = ckbSenha.Checked ? 1 : 0;
        }

        /// <summary>
        /// Enter and Escape both cancel here, unlike FrmBase_KeyPress, where Enter saves.
        /// </summary>
        public void btnCancel_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == Convert.ToChar(Keys.Return))
            {
                btnCancelar.PerformClick();
            }

            if (e.KeyChar == Convert.ToChar(Keys.Escape))
            {
                btnCancelar.PerformClick();
            }
        }

        public void FrmBase_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter saves, after validation passes; Escape cancels.
            if (e.KeyChar == Convert.ToChar(Keys.Return))
            {
                btnSalvar.PerformClick();
            }

            if (e.KeyChar == Convert.ToChar(Keys.Escape))
            {
                btnCancelar.PerformClick();
            }
        }

        /// <summary>
        /// Each time focus leaves the email box, the login user is replaced with the email, which
        /// overwrites any user typed before.
        /// </summary>
        private void txtemail_Leave(object sender, EventArgs e)
        {
            txtuser.Text = txtemail.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ckbSenha starts checked and disabled, so the user can't change it. A new setup always
        /// saves lembrarsenha as 1, and an edit keeps whatever was loaded. ckbSSL starts checked,
        /// so conssl is 1 unless the user clears it or a loaded value does.
        /// </summary>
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
            this.txtNome = new TextBox();
            this.txtemail = new TextBox();
            this.label6 = new Label();
            this.txtservidor = new TextBox();
            this.label7 = new Label();
            this.txtporta = new TextBox();
            this.label9 = new Label();
            this.label8 = new Label();
            this.txtuser = new TextBox();
            this.label11 = new Label();
            this.label12 = new Label();
            this.btnTestaConexao = new Button();
            this.ckbSenha = new CheckBox();
            this.label13 = new Label();
            this.label14 = new Label();
            this.btnCancelar = new Button();
            this.btnSalvar = new Button();
            this.mskSenha = new MaskedTextBox();
            this.ckbSSL = new CheckBox();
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
            this.label2.Text = "Digite as configurações de servidor de email para sua conta.";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Calibri", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(3, 14);
            this.label1.Name = "label1";
            this.label1.Size = new Size(286, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "Configurações de Conta de Email";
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
            this.label3.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new Point(12, 118);
            this.label3.Name = "label3";
            this.label3.Size = new Size(201, 20);
            this.label3.TabIndex = 2;
            this.label3.Text = "Informações do Usuário";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(12, 156);
            this.label4.Name = "label4";
            this.label4.Size = new Size(55, 20);
            this.label4.TabIndex = 3;
            this.label4.Text = "Nome:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(12, 190);
            this.label5.Name = "label5";
            this.label5.Size = new Size(147, 20);
            this.label5.TabIndex = 4;
            this.label5.Text = "Endereço de Email:";
            // 
            // txtNome
            // 
            this.txtNome.Location = new Point(212, 153);
            this.txtNome.Name = "txtNome";
            this.txtNome.Size = new Size(225, 26);
            this.txtNome.TabIndex = 1;
            this.tooltip.SetToolTip(this.txtNome, "Seu Nome");
            this.txtNome.KeyPress += new KeyPressEventHandler(this.FrmBase_KeyPress);
            // 
            // txtemail
            // 
            this.txtemail.Location = new Point(212, 187);
            this.txtemail.Name = "txtemail";
            this.txtemail.Size = new Size(225, 26);
            this.txtemail.TabIndex = 2;
            this.tooltip.SetToolTip(this.txtemail, "seunome2seudominio");
            this.txtemail.KeyPress += new KeyPressEventHandler(this.FrmBase_KeyPress);
            this.txtemail.Leave += new EventHandler(this.txtemail_Leave);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new Point(12, 253);
            this.label6.Name = "label6";
            this.label6.Size = new Size(205, 20);
            this.label6.TabIndex = 7;
            this.label6.Text = "Informações do Servidor";
            // 
            // txtservidor
            // 
            this.txtservidor.Location = new Point(212, 296);
            this.txtservidor.Name = "txtservidor";
            this.txtservidor.Size = new Size(225, 26);
            this.txtservidor.TabIndex = 3;
            this.tooltip.SetToolTip(this.txtservidor, "smtp.seudominio");
            this.txtservidor.KeyPress += new KeyPressEventHandler(this.FrmBase_KeyPress);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(12, 299);
            this.label7.Name = "label7";
            this.label7.Size = new Size(192, 20);
            this.label7.TabIndex = 9;
            this.label7.Text = "Servidor de saída (SMTP):";
            // 
            // txtporta
            // 
            this.txtporta.Location = new Point(212, 328);
            this.txtporta.Name = "txtporta";
            this.txtporta.Size = new Size(225, 26);
            this.txtporta.TabIndex = 4;
            this.tooltip.SetToolTip(this.txtporta, "porta do servidor");
            this.txtporta.KeyPress += new KeyPressEventHandler(this.FrmBase_KeyPress);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(12, 331);
            this.label9.Name = "label9";
            this.label9.Size = new Size(108, 20);
            this.label9.TabIndex = 12;
            this.label9.Text = "Porta (SMTP):";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new Point(510, 118);
            this.label8.Name = "label8";
            this.label8.Size = new Size(183, 20);
            this.label8.TabIndex = 16;
            this.label8.Text = "Informações do Login";
            // 
            // txtuser
            // 
            this.txtuser.Location = new Point(670, 150);
            this.txtuser.Name = "txtuser";
            this.txtuser.Size = new Size(225, 26);
            this.txtuser.TabIndex = 6;
            this.tooltip.SetToolTip(this.txtuser, "conta@seudominio");
            this.txtuser.KeyPress += new KeyPressEventHandler(this.FrmBase_KeyPress);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(521, 187);
            this.label11.Name = "label11";
            this.label11.Size = new Size(60, 20);
            this.label11.TabIndex = 18;
            this.label11.Text = "Senha:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new Point(521, 153);
            this.label12.Name = "label12";
            this.label12.Size = new Size(68, 20);
            this.label12.TabIndex = 17;
            this.label12.Text = "Usuário:";
            // 
            // btnTestaConexao
            // 
            this.btnTestaConexao.Location = new Point(514, 358);
            this.btnTestaConexao.Name = "btnTestaConexao";
            this.btnTestaConexao.Size = new Size(381, 33);
            this.btnTestaConexao.TabIndex = 9;
            this.btnTestaConexao.Text = "Salvar e Testar Configurações";
            this.btnTestaConexao.UseVisualStyleBackColor = true;
            this.btnTestaConexao.Click += new EventHandler(this.btnTestaConexao_Click);
            // 
            // ckbSenha
            // 
            this.ckbSenha.AutoSize = true;
            this.ckbSenha.Checked = true;
            this.ckbSenha.CheckState = CheckState.Checked;
            this.ckbSenha.Enabled = false;
            this.ckbSenha.Location = new Point(740, 216);
            this.ckbSenha.Name = "ckbSenha";
            this.ckbSenha.Size = new Size(155, 24);
            this.ckbSenha.TabIndex = 8;
            this.ckbSenha.Text = "Lembrar a senha";
            this.ckbSenha.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new Point(510, 253);
            this.label13.Name = "label13";
            this.label13.Size = new Size(259, 20);
            this.label13.TabIndex = 23;
            this.label13.Text = "Testar Configurações da Conta";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new Point(521, 299);
            this.label14.Name = "label14";
            this.label14.Size = new Size(336, 40);
            this.label14.TabIndex = 24;
            this.label14.Text = "É recomendável testar sua conta para garantir\r\nque as entradas estão corretas";
            // 
            // btnCancelar
            // 
            this.btnCancelar.Location = new Point(762, 426);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new Size(133, 35);
            this.btnCancelar.TabIndex = 11;
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Click += new EventHandler(this.btnCancelar_Click);
            // 
            // btnSalvar
            // 
            this.btnSalvar.Location = new Point(623, 426);
            this.btnSalvar.Name = "btnSalvar";
            this.btnSalvar.Size = new Size(133, 35);
            this.btnSalvar.TabIndex = 10;
            this.btnSalvar.Text = "Salvar";
            this.btnSalvar.UseVisualStyleBackColor = true;
            this.btnSalvar.Click += new EventHandler(this.btnSalvar_Click);
            // 
            // mskSenha
            // 
            this.mskSenha.Location = new Point(670, 184);
            this.mskSenha.Name = "mskSenha";
            this.mskSenha.PasswordChar = '*';
            this.mskSenha.Size = new Size(225, 26);
            this.mskSenha.TabIndex = 7;
            this.tooltip.SetToolTip(this.mskSenha, "Insira sua Senha");
            this.mskSenha.KeyPress += new KeyPressEventHandler(this.FrmBase_KeyPress);
            // 
            // ckbSSL
            // 
            this.ckbSSL.AutoSize = true;
            this.ckbSSL.Checked = true;
            this.ckbSSL.CheckState = CheckState.Checked;
            this.ckbSSL.Location = new Point(16, 377);
            this.ckbSSL.Name = "ckbSSL";
            this.ckbSSL.Size = new Size(318, 24);
            this.ckbSSL.TabIndex = 5;
            this.ckbSSL.Text = "Meu servidor SMTP requer autenticação";
            this.ckbSSL.UseVisualStyleBackColor = true;
            // 
            // FrmConfigEmail
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLight;
            this.ClientSize = new Size(927, 473);
            this.Controls.Add(this.ckbSSL);
            this.Controls.Add(this.mskSenha);
            this.Controls.Add(this.btnSalvar);
            this.Controls.Add(this.btnCancelar);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.ckbSenha);
            this.Controls.Add(this.btnTestaConexao);
            this.Controls.Add(this.txtuser);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.txtporta);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.txtservidor);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtemail);
            this.Controls.Add(this.txtNome);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.Name = "FrmConfigEmail";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Configurações de Conta de Email";
            this.KeyPress += new KeyPressEventHandler(this.FrmBase_KeyPress);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

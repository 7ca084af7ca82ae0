/*
 * Base for the settings classes: holds the relative settings folder and file path, and encrypts or
 * decrypts stored values with TripleDES through ClsCrypt using one fixed key.
 */
namespace EnviarEmail.config
{
    public class ClsConfig
    {
        public string caminhoConfig = "config-email\\";
        public string nomeArquivo = "";
        /// <summary>
        /// A value encrypted with this key can only be decrypted with the same key, so changing it
        /// leaves passwords that were already saved unreadable.
        /// </summary>
        private string key = "CHAVE_CRIPTOGRAFIA_AQUI";

        protected string encrypt(string valor)
        {
            ClsCrypt.Crypt crypt = new ClsCrypt.Crypt(ClsCrypt.CryptProvider.TripleDES);
            crypt.Key = key;
            return crypt.Encrypt(valor);
        }

        protected string decrypt(string valor)
        {
            ClsCrypt.Crypt crypt = new ClsCrypt.Crypt(ClsCrypt.CryptProvider.TripleDES);
            crypt.Key = key;
            return crypt.Decrypt(valor);
        }
    }

}

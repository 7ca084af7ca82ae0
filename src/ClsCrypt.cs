using System;
using System.Security.Cryptography;
using System.Text;

namespace ClsCrypt
{
    public enum CryptProvider
    {
        TripleDES
    }

    /// <summary>
    /// Criptografia simétrica da senha salva no arquivo de configuração: o texto cifrado vai em Base64.
    /// </summary>
    public class Crypt
    {
        private SymmetricAlgorithm algoritmo;

        public string Key { get; set; }

        public Crypt(CryptProvider provider)
        {
            algoritmo = TripleDES.Create();
            algoritmo.Mode = CipherMode.ECB;
            algoritmo.Padding = PaddingMode.PKCS7;
        }

        public string Encrypt(string valor)
        {
            if (string.IsNullOrEmpty(valor)) return "";
            byte[] dados = Encoding.UTF8.GetBytes(valor);
            return Convert.ToBase64String(Transforma(algoritmo.CreateEncryptor(Chave(), new byte[8]), dados));
        }

        public string Decrypt(string valor)
        {
            if (string.IsNullOrEmpty(valor)) return "";
            byte[] dados = Convert.FromBase64String(valor);
            return Encoding.UTF8.GetString(Transforma(algoritmo.CreateDecryptor(Chave(), new byte[8]), dados));
        }

        // A chave de texto vira os 16 bytes do seu hash MD5, tamanho válido para TripleDES.
        private byte[] Chave()
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(Key));
            }
        }

        private static byte[] Transforma(ICryptoTransform transformacao, byte[] dados)
        {
            using (transformacao)
            {
                return transformacao.TransformFinalBlock(dados, 0, dados.Length);
            }
        }
    }
}

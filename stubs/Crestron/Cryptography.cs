// Stand-in for the Crestron processor SDK (Crestron.SimplSharp.Cryptography): hands on to
// System.Security.Cryptography.RSA with PKCS#1 v1.5 padding.
using System;

namespace Crestron.SimplSharp.Cryptography
{
    public class RSAParameters
    {
        public byte[] Modulus { get; set; }
        public byte[] Exponent { get; set; }
    }

    public class RSACryptoServiceProvider : IDisposable
    {
        private readonly System.Security.Cryptography.RSA _rsa = System.Security.Cryptography.RSA.Create();

        public void ImportParameters(RSAParameters parameters)
        {
            _rsa.ImportParameters(new System.Security.Cryptography.RSAParameters
            {
                Modulus = parameters.Modulus,
                Exponent = parameters.Exponent
            });
        }

        public bool VerifyData(byte[] data, string hashName, byte[] signature)
        {
            return _rsa.VerifyData(data, signature,
                new System.Security.Cryptography.HashAlgorithmName(hashName),
                System.Security.Cryptography.RSASignaturePadding.Pkcs1);
        }

        public void Dispose()
        {
            _rsa.Dispose();
        }
    }
}

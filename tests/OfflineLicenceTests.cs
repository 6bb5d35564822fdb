/*
 * Checks that OfflineLicence.IsValid refuses each envelope built here. The payload's MAC is
 * 00107FABCDEF, and each row changes one input: an empty licence key, a MAC cut short, a MAC with
 * a non-hex character, or a 256-byte signature. The last row keeps every input matching, with the
 * MAC differing only in separators and case, so its signature bytes are all that is wrong.
 */
using System;
using System.Linq;
using ExtensionDevice_SOLVADOR_Alerts;
using Xunit;

namespace SolvadorAlerts.Tests
{
    public class OfflineLicenceTests
    {
        /// <summary>
        /// Base64-encodes the fixed payload and uses a signature of signatureLength bytes all equal
        /// to 1. A 384-byte signature matches a 3072-bit RSA modulus, and a 256-byte one matches a
        /// 2048-bit modulus.
        /// </summary>
        private static string Envelope(int signatureLength)
        {
            byte[] payload = System.Text.Encoding.UTF8.GetBytes(
                "{\"version\":1,\"key_id\":\"solvador-rsa-2026-01\",\"product\":\"alerts\"," +
                "\"mac\":\"00107FABCDEF\",\"status\":\"active\",\"expires_at\":null}");
            return new Newtonsoft.Json.Linq.JObject
            {
                ["payload"] = Convert.ToBase64String(payload),
                ["signature"] = Convert.ToBase64String(Enumerable.Repeat((byte)1, signatureLength).ToArray())
            }.ToString();
        }

        [Theory]
        [InlineData(384, "00-10-7f:ab.cd-ef", "")]
        [InlineData(384, "00-10-7f:ab.cd", "KEY")]
        [InlineData(384, "00-10-7f:ab.cd-eg", "KEY")]
        [InlineData(256, "00-10-7f:ab.cd-ef", "KEY")]
        [InlineData(384, "00-10-7f:ab.cd-ef", "KEY")]
        public void RefusesLicencesThatDoNotVerify(int signatureLength, string mac, string licenceKey)
        {
            Assert.False(OfflineLicence.IsValid(Envelope(signatureLength), mac, licenceKey));
        }
    }
}

/*
 * Auth data types plus a reader for dot-separated tokens. Token's constructor splits the access
 * token on dots, base64url-decodes the first two segments through AuthServerUtils, reads them as
 * UTF-8 JSON and deserializes them with Newtonsoft into TokenHeader and TokenPayload. The third
 * segment is kept as text. esValido then compares the payload's exp claim with the current UTC
 * clock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ResourceAPI.Entidades.Utils;

namespace ResourceAPI.Entidades
{
    public class AuthUser
    {
        public bool Autorized { get; set; }
        public Persona Persona { get; set; }
        public List<TipoUsuario> Roles { get; set; }
    }

    public class TokenHeader
    {
        public string typ { get; set; }
        public string alg { get; set; }
    }

    public class TokenPayload
    {
        public string sub { get; set; }
        public string colegio { get; set; }
        public string name { get; set; }
        public string role { get; set; }
        public string iss { get; set; }
        public string urlresources { get; set; }
        public string urlsignalr { get; set; }
        public string urlmuro { get; set; }
        public string aud { get; set; }
        public int exp { get; set; }
        public int nbf { get; set; }
    }

    public class Token
    {
        public Token(string access_token)
        {
            this.access_token   = access_token;
            // The token needs at least three dot-separated parts; with fewer, parts[1] or parts[2]
            // throws IndexOutOfRangeException, and a null token throws on Split.
            string[] parts      = access_token.Split('.');
            byte[] HeaderData   = AuthServerUtils.base64urldecode(parts[0]);
            var header          = System.Text.Encoding.UTF8.GetString(HeaderData, 0, HeaderData.Length);

            this.Header         = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenHeader>(header);

            byte[] PayloadData  = AuthServerUtils.base64urldecode(parts[1]);
            var payload         = System.Text.Encoding.UTF8.GetString(PayloadData, 0, PayloadData.Length);

            this.Payload        = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenPayload>(payload);

            // The signature segment is stored still encoded, as it appeared in the token.
            this.Signature      = parts[2];
        }

        public bool esValido()
        {
            try
            {
                // Counts seconds since the Unix epoch, rounds to the nearest whole second and
                // requires the result to be strictly below exp. For example, 999.6 seconds rounds
                // to 1000, so exp 1000 already counts as expired.
                DateTime Ini = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                DateTime Now = DateTime.UtcNow;
                TimeSpan Diferencia = Now - Ini;
                return Math.Round(Diferencia.TotalSeconds) < this.Payload.exp;
            }
            catch
            {
                // Any exception, such as one from a null Payload, yields false.
                return false;
            }

        }

        public string access_token { get; set; }
        public TokenHeader Header { get; set; }
        public TokenPayload Payload { get; set; }
        public string Signature { get; set; }
    }


    public class AuthUserResponse : ResponseBase
    {
        public AuthUser AuthUser { get; set; }
    }
}

/*
 * Token reply; expires_in is kept as a string, so it must be parsed before it is used as a number.
 */
using System;

namespace ResourceAPI.Entidades
{
    public class TokenResponse : ResponseBase
    {
        public String access_token { get; set; }
        public String token_type { get; set; }
        public String expires_in { get; set; }
    }
}

/*
 * Creates and reads HMAC-SHA256 signed JSON Web Tokens with the JWT library. Every Create and Get
 * call uses the secret passed in. When that secret is blank, it uses the TokenSecret app setting,
 * read once when the class is first used. Typed tokens are serialized by JWTJsonSerializer. Every
 * decode goes through a fresh decoder built on the library's JsonNetSerializer, with verification
 * turned on.
 */
using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Luck.Garvetra.Core
{
    public class JWTHelper
    {
        /// <summary>
        /// A missing TokenSecret setting makes ToString throw here, which surfaces as a
        /// TypeInitializationException on the first use of any JWTHelper member.
        /// </summary>
        private static readonly string TOKEN_SECRET = ConfigurationManager.AppSettings["TokenSecret"].ToString();
        public static string Create(Dictionary<string, object> payload, string secret = "")
        {
            secret = string.IsNullOrWhiteSpace(secret) ? TOKEN_SECRET : secret;
            IJwtAlgorithm algorithm = new HMACSHA256Algorithm();
            IJsonSerializer serializer = new JsonNetSerializer();
            IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
            IJwtEncoder encoder = new JwtEncoder(algorithm, serializer, urlEncoder);
            return encoder.Encode(payload, secret);
        }

        public static string Create<T>(T model, string secret = "") where T : JWTToken
        {
            secret = string.IsNullOrWhiteSpace(secret) ? TOKEN_SECRET : secret;
            // A model without a SessionId yields an empty string rather than a token, so callers
            // must treat "" as no token.
            if (string.IsNullOrWhiteSpace(model.SessionId))
            {
                return "";
            }
            IJsonSerializer serializer = new JWTJsonSerializer();
            IJwtAlgorithm algorithm = new HMACSHA256Algorithm();
            IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
            IJwtEncoder encoder = new JwtEncoder(algorithm, serializer, urlEncoder);
            return encoder.Encode(model, secret);
        }

        private static IJwtDecoder Decoder()
        {
            IJsonSerializer serializer = new JsonNetSerializer();
            IDateTimeProvider provider = new UtcDateTimeProvider();
            IJwtValidator validator = new JwtValidator(serializer, provider);
            IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
            IJwtAlgorithm algorithm = new HMACSHA256Algorithm();
            return new JwtDecoder(serializer, validator, urlEncoder, algorithm);
        }

        public static string Get(string token, string secret = "")
        {
            secret = string.IsNullOrWhiteSpace(secret) ? TOKEN_SECRET : secret;
            // The true argument turns on verification, so a bad signature or a failed claim check
            // by the validator throws here.
            return Decoder().Decode(token, secret, true);
        }

        public static T Get<T>(string token, string secret = "") where T : JWTToken
        {
            try
            {
                secret = string.IsNullOrWhiteSpace(secret) ? TOKEN_SECRET : secret;
                // Any decode or validation failure is caught and returned as null, so callers
                // cannot tell a forged token from a malformed one.
                return Decoder().DecodeToObject<T>(token, secret, true);
            }
            catch
            {
                return null;
            }
        }
    }

    public class JWTJsonSerializer : IJsonSerializer
    {
        public string Serialize(object obj)
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            // The token's own settings: the process-wide Json.NET defaults are left as they are.
            setting.DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat;
            setting.DateFormatString = "yyyy-MM-dd HH:mm:ss";
            // Null properties are dropped, so an unset UserId or LoginIP does not appear in the
            // token payload.
            setting.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, setting);
        }

        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public object Deserialize(Type type, string json)
        {
            return JsonConvert.DeserializeObject(json);
        }
    }

    public class JWTToken
    {
        public string CompCode { get; set; }
        public string SessionId { get; set; }

        public string UserId { get; set; }
        public LoginSource Source { get; set; }
        public string LoginIP { get; set; }
        public DateTime LoginAt { get; set; }

        /// <summary>
        /// Defaults to one day after construction, in local time; it is serialized as ExpiryAt, not
        /// as the registered exp claim.
        /// </summary>
        private DateTime expiryAt = DateTime.Now.AddDays(1);
        public DateTime ExpiryAt
        {
            get { return expiryAt; }
            set { expiryAt = value; }
        }
    }
}

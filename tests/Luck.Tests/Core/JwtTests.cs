/*
 * Round-trips a JWTToken through JWTHelper.Create and Get and checks three refusals. The first is
 * a payload swapped in under another token's header and signature. The second is a token read with
 * another secret. The third is a login holding only CompCode.
 */
using System;
using Luck.Garvetra.Core;
using Xunit;

namespace Luck.Tests.Core
{
    public class JwtTests
    {
        [Fact]
        public void ATokenReadsBackAsTheLoginItWasMadeFor()
        {
            var login = new JWTToken { CompCode = "10086", SessionId = "s-1", UserId = "42", Source = LoginSource.PC, LoginIP = "127.0.0.1", LoginAt = new DateTime(2024, 5, 6, 7, 8, 9) };

            string token = JWTHelper.Create(login);
            var back = JWTHelper.Get<JWTToken>(token);

            Assert.Equal("10086", back.CompCode);
            Assert.Equal("s-1", back.SessionId);
            Assert.Equal("42", back.UserId);
            Assert.Equal(LoginSource.PC, back.Source);
            Assert.Equal(login.LoginAt, back.LoginAt);
        }

        [Fact]
        public void AForgedOrForeignTokenIsRefused()
        {
            string token = JWTHelper.Create(new JWTToken { CompCode = "10086", SessionId = "s-1", UserId = "42" });
            // A token is three dot-separated parts: header, payload and signature.
            string[] parts = token.Split('.');
            // another payload under the original signature
            string forged = parts[0] + "." + JWTHelper.Create(new JWTToken { CompCode = "1", SessionId = "s-1", UserId = "1" }).Split('.')[1] + "." + parts[2];

            Assert.Null(JWTHelper.Get<JWTToken>(forged));
            Assert.Null(JWTHelper.Get<JWTToken>(token, "a-secret-of-another-server"));
            // With SessionId and UserId unset, Create returns an empty string instead of a token.
            Assert.Equal("", JWTHelper.Create(new JWTToken { CompCode = "10086" }));
        }
    }
}

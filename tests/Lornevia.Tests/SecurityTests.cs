/*
 * Builds a SQLite user table through the configured provider factory, then authenticates against
 * it and reads tokens back from their XML. SAML tokens are made by hand from an assertion string
 * and given a fixed symmetric proof key. A round trip can then compare the user, the key bytes and
 * the XML itself. An assertion whose validity window has passed must be refused when it is loaded.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using lornevia.application.c4.services.security.authenticator;
using lornevia.application.c4.services.security.authenticator.jsl;
using lornevia.application.c4.services.security.samlAssertion;
using lornevia.application.c4.services.util;
using Microsoft.Web.Services3.Security.Cryptography;
using Microsoft.Web.Services3.Security.Tokens;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// Part 001: users authenticated against a table (through the provider that the C4ADODBFactory setting names,
    /// SQLite here), and access tokens written to and read back from their XML.
    /// </summary>
    public class SecurityTests
    {
        /// <summary>
        /// Base64 of the SHA-1 of the ASCII password, the form stored in the Passwd column here.
        /// </summary>
        private static string Sha(string password)
        {
            using (SHA1 sha = SHA1.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(password)));
        }

        private static void Execute(DbConnection connection, string sql, params object[] values)
        {
            // Commands come from the configured provider factory. Values bind in order to @p0, @p1
            // and so on, matching the placeholders in the SQL.
            DbCommand command = DataBaseUtilBaseImpl.getDBProviderFactory().CreateCommand();
            command.Connection = connection;
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }
            command.ExecuteNonQuery();
        }

        /// <summary>A user table in a new database file; gives its connection string.</summary>
        private static string CreateUserTable(string file)
        {
            // The provider creates the database file on first open when it does not exist.
            string connection = "Data Source=" + file;
            using (DbConnection db = DataBaseUtilBaseImpl.getDBProviderFactory().CreateConnection())
            {
                db.ConnectionString = connection;
                db.Open();
                Execute(db, "CREATE TABLE C4Users (UserID VARCHAR(64), Passwd VARCHAR(64), Enabled BOOLEAN)");
                string insert = "INSERT INTO C4Users (UserID, Passwd, Enabled) VALUES (@p0, @p1, @p2)";
                // Both users share the password secret, but alice is enabled and bob is not.
                Execute(db, insert, "alice", Sha("secret"), true);
                Execute(db, insert, "bob", Sha("secret"), false);
            }
            return connection;
        }

        private static SamlToken Assertion(string user, DateTime notBefore, DateTime notOnOrAfter)
        {
            XmlDocument doc = new XmlDocument();
            // The validity window is written into Conditions in UTC, and the user becomes the
            // NameIdentifier that is read back as the token identity.
            doc.LoadXml("<saml:Assertion xmlns:saml='urn:oasis:names:tc:SAML:1.0:assertion' MajorVersion='1' MinorVersion='0'"
                + " AssertionID='_1' Issuer='c4' IssueInstant='" + XmlConvert.ToString(notBefore, XmlDateTimeSerializationMode.Utc) + "'>"
                + "<saml:Conditions NotBefore='" + XmlConvert.ToString(notBefore, XmlDateTimeSerializationMode.Utc)
                + "' NotOnOrAfter='" + XmlConvert.ToString(notOnOrAfter, XmlDateTimeSerializationMode.Utc) + "'/>"
                + "<saml:AuthenticationStatement AuthenticationMethod='urn:oasis:names:tc:SAML:1.0:am:password'"
                + " AuthenticationInstant='" + XmlConvert.ToString(notBefore, XmlDateTimeSerializationMode.Utc) + "'>"
                + "<saml:Subject><saml:NameIdentifier>" + user + "</saml:NameIdentifier></saml:Subject>"
                + "</saml:AuthenticationStatement></saml:Assertion>");
            SamlToken token = new SamlToken(doc.DocumentElement);
            // The proof key is a symmetric key algorithm created for the SAML assertion token
            // type. It gets fixed bytes so the round-trip test can compare them.
            SymmetricKeyAlgorithm key = (SymmetricKeyAlgorithm) SecurityTokenManager.CreateTokenKeyAlgorithm(
                "urn:oasis:names:tc:SAML:1.0:assertion#Assertion", typeof(SymmetricKeyAlgorithm));
            key.KeyBytes = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
            token.ProofKey = key;
            return token;
        }

        [Fact]
        public void UserIsAuthenticatedAgainstTheTable()
        {
            string file = Path.Combine(Path.GetTempPath(), "c4users-" + Guid.NewGuid() + ".db");
            try
            {
                // The using block disposes the authenticator before finally deletes the file, so
                // the database is released first.
                using (JSLDBAuthenticatorImpl impl = new JSLDBAuthenticatorImpl(CreateUserTable(file), "C4Users"))
                {
                    Authenticator authenticator = new DBAuthenticator(impl);
                    AccessToken token = authenticator.authenticate("alice", "secret");
                    Assert.Equal("alice", token.get_UserID());

                    // A token built empty and filled from the XML must give back the same user.
                    AccessToken read = new AccessToken(new JSLAccessTokenImpl());
                    read.loadXmlString(token.getXmlString());
                    Assert.Equal("alice", read.get_UserID());

                    // A password differing only in case, a disabled user and an unknown user with
                    // an empty password must each make authenticate throw.
                    Assert.Throws<java.lang.Exception>(() => authenticator.authenticate("alice", "Secret"));
                    Assert.Throws<java.lang.Exception>(() => authenticator.authenticate("bob", "secret"));
                    Assert.Throws<java.lang.Exception>(() => authenticator.authenticate("carol", ""));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SamlAccessTokenRoundTripsThroughItsXml()
        {
            // A window from five minutes ago to an hour ahead keeps the assertion valid while the
            // test runs.
            SamlToken saml = Assertion("alice", DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddHours(1));
            SamlAccessToken token = new SamlAccessToken(new JSLAccessTokenImpl(), new JSLSamlAccessTokenImpl(saml));
            Assert.Equal("alice", token.get_UserID());
            string xml = token.getXmlString();

            // The reader starts with no SAML token and gets one only from the XML.
            SamlAccessToken read = new SamlAccessToken(new JSLAccessTokenImpl(), new JSLSamlAccessTokenImpl(null));
            read.loadXmlString(xml);
            Assert.Equal("alice", read.get_UserID());
            SamlToken readSaml = (SamlToken) read.get_SamlToken();
            Assert.Equal("alice", readSaml.Identity.Name);
            Assert.Equal(((SymmetricKeyAlgorithm) saml.ProofKey).KeyBytes, ((SymmetricKeyAlgorithm) readSaml.ProofKey).KeyBytes);
            // Serializing the loaded token again must give the same XML text.
            Assert.Equal(xml, read.getXmlString());
        }

        [Fact]
        public void ExpiredSamlAccessTokenIsRefusedOnLoad()
        {
            // The window closed an hour ago, so writing still works but loading must throw.
            SamlToken saml = Assertion("alice", DateTime.UtcNow.AddHours(-2), DateTime.UtcNow.AddHours(-1));
            string xml = new SamlAccessToken(new JSLAccessTokenImpl(), new JSLSamlAccessTokenImpl(saml)).getXmlString();

            SamlAccessToken read = new SamlAccessToken(new JSLAccessTokenImpl(), new JSLSamlAccessTokenImpl(null));
            Assert.Throws<java.lang.Exception>(() => read.loadXmlString(xml));
        }
    }
}

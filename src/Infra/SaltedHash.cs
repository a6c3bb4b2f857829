/*
 * Creates and checks salted SHA-256 password hashes. Verify takes the text before the first '$' as
 * the salt, recomputes the hash, and compares the whole string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BTInfra.Security.Hash
{
    /// <summary>Password hashes in the form "salt$hex(sha256(salt + password))".</summary>
    public static class SaltedHash
    {
        public static string Compute(string password, string salt)
        {
            using (var sha = SHA256.Create())
            {
                var digest = sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password));
                // With hyphens removed and letters lowercased, 64 hex characters follow the '$'.
                return salt + "$" + BitConverter.ToString(digest).Replace("-", "").ToLowerInvariant();
            }
        }

        public static bool Verify(string password, string hash)
        {
            // A missing password or hash, or a hash with no '$' and so no salt, gives false
            // without hashing.
            if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(hash) || hash.IndexOf('$') < 0)
                return false;
            return Compute(password, hash.Substring(0, hash.IndexOf('$'))) == hash;
        }
    }
}

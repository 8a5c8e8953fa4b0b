/*
 * Plain data returned by authentication: access token, user id and names, an admin flag and the
 * expiry time.
 */
using System;
namespace BririTro.Models
{
	public class AuthenticationToken
	{
        public string AccessToken { get; set; }

        public long UserId { get; set; }

        public string UserName { get; set; }

        public string DisplayName { get; set; }

        public bool IsAdmin { get; set; }

        public DateTime ExpiresAt { get; set; }
	}
}

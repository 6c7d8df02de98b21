// Stand-in for Welririx access control (Welririx.Core.AccessControl): users, supervisors and their
// rights are rows of the User table (UserName, Password, IsSupervisor, Rights as ';'-separated path prefixes).
using System;
using System.Data;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Security.Licensing;

namespace Welririx.Core.AccessControl
{
	public interface IEmployee
	{
		string UserName { get; }
		bool IsSupervisor { get; }
	}

	public interface IAccessUser
	{
		string UserName { get; set; }
		IEmployee Employee { get; }
		IAccessUser UserInfo { get; }
		Result Load();
		Result ComparePassword(string password, ref bool match);
		bool HasAccess(string[] path);
		bool HaveAccRight(string path);
		bool HasPurchasedServerLicense(string product);
	}

	public class AccessUser : Component, IAccessUser, IEmployee
	{
		public string UserName { get; set; } = "";
		public IEmployee Employee { get { return this; } }
		public IAccessUser UserInfo { get { return this; } }
		public bool IsSupervisor { get { return Store.Bool(Row, "IsSupervisor"); } }

		private DataRow Row { get { return Store.Row("User", "UserName", UserName); } }

		public Result Load()
		{
			return Row == null ? NotFound("user", UserName) : Result.Success;
		}

		public Result ComparePassword(string password, ref bool match)
		{
			match = Row != null && Store.Str(Row, "Password") == (password ?? "");
			return Result.Success;
		}

		public bool HasAccess(string[] path)
		{
			string node = string.Join(">", path);
			return Store.Str(Row, "Rights").Split(';').Select(r => r.Trim())
				.Any(r => r.Length > 0 && (node == r || node.StartsWith(r + ">")));
		}

		public bool HaveAccRight(string path)
		{
			return HasAccess(path.Split('/'));
		}

		public bool HasPurchasedServerLicense(string product)
		{
			return ServerLicense.IsPurchased(product);
		}
	}
}

namespace Welririx.Security.Licensing
{
	/// <summary>Stand-in for the licence server: no licence is ever purchased.</summary>
	public static class ServerLicense
	{
		public static bool IsPurchased(string product)
		{
			return false;
		}
	}
}

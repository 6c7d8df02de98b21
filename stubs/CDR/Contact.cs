// Stand-in for the CDR contact business object (Welririx.CDR): a row of the Contact table
// (ContactKey, FirstName, MiddleName, LastName, AddressLine1, AddressLine2, City, State, PostalCode).
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR
{
	public interface IContactIdentityBase
	{
		string FirstName { get; set; }
		string MiddleName { get; set; }
		string LastName { get; set; }
	}

	public class ContactIdentity : IContactIdentityBase
	{
		public string FirstName { get; set; } = "";
		public string MiddleName { get; set; } = "";
		public string LastName { get; set; } = "";
	}

	public interface IContactBase
	{
		int ContactKey { get; set; }
		string AddressLine1 { get; set; }
		string AddressLine2 { get; set; }
		string City { get; set; }
		string State { get; set; }
		string PostalCode { get; set; }
	}

	public interface IContact : IContactBase, IComponent
	{
		ContactIdentity Identity { get; set; }
	}

	public class Contact : Component, IContact
	{
		public int ContactKey { get; set; }
		public ContactIdentity Identity { get; set; } = new ContactIdentity();
		public string AddressLine1 { get; set; } = "";
		public string AddressLine2 { get; set; } = "";
		public string City { get; set; } = "";
		public string State { get; set; } = "";
		public string PostalCode { get; set; } = "";

		public override Result LoadByKey()
		{
			var row = Store.Row("Contact", "ContactKey", ContactKey);
			if (row == null)
				return NotFound("contact", ContactKey);
			Store.Fill(this, row);
			Store.Fill(Identity, row);
			return Result.Success;
		}
	}
}

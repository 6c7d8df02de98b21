// Stand-in for the CDR configuration (Welririx.Core.ConfigurationNew.Derived.CDR): the approval
// switches, read from the Config table (Name, Value).
using Welririx.CDR;

namespace Welririx.Core.ConfigurationNew.Derived.CDR
{
	public class CDRConfig
	{
		public bool RefundFeeRequiresApproval(CDRProductFamily family)
		{
			return Switch("RefundFeeRequiresApproval");
		}

		public bool RefundOverpaymentsRequiresApproval(CDRProductFamily family)
		{
			return Switch("RefundOverpaymentsRequiresApproval");
		}

		public bool PayWithEscrowRequiresApproval(CDRProductFamily family)
		{
			return Switch("PayWithEscrowRequiresApproval");
		}

		private static bool Switch(string name)
		{
			return Store.Bool(Store.Row("Config", "Name", name), "Value");
		}
	}
}

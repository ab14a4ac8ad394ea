/*
 * Holds six job-type strings that default to empty. IsEmpty checks all six for null or empty.
 * ToString and Equals both skip the seating supply, and ToString joins the other five with
 * hyphens.
 */
namespace MELTAZA.ELNOREN.Data
{
	public class B1JobType
	{

		private string b1JobTypeCode = "";
		private string b1Level = "";
		private string b1SystemType = "";
		private string b1SocketSupply = "";
		private string b1CosmesisSupply = "";
		private string b1SeatingSupply = "";

		public string B1JobTypeCode
		{
			get{return b1JobTypeCode;}
			set{b1JobTypeCode = value;}
		}
		public string B1Level
		{
			get{return b1Level;}
			set{b1Level = value;}
		}
		public string B1SystemType
		{
			get{return b1SystemType;}
			set{b1SystemType = value;}
		}
		public string B1SocketSupply
		{
			get{return b1SocketSupply;}
			set{b1SocketSupply = value;}
		}
		public string B1CosmesisSupply
		{
			get{return b1CosmesisSupply;}
			set{b1CosmesisSupply = value;}
		}
		public string B1SeatingSupply
		{
			get{return b1SeatingSupply;}
			set{b1SeatingSupply = value;}
		}

		public bool IsEmpty
		{
			get
			{
				return ( string.IsNullOrEmpty(B1CosmesisSupply ) &&
					string.IsNullOrEmpty(B1JobTypeCode ) &&
					string.IsNullOrEmpty(B1Level ) &&
					string.IsNullOrEmpty(B1SeatingSupply ) &&
					string.IsNullOrEmpty(B1SocketSupply ) &&
					string.IsNullOrEmpty(B1SystemType ) 
					);
			}
		}

		/// <summary>
		/// Null parts become empty text, so code "A", level "B", and empty system, socket and
		/// cosmesis give "A-B---".
		/// </summary>
		public override string ToString()
		{
			return  B1JobTypeCode + "-" +
					B1Level + "-" +
					B1SystemType + "-" + 
					B1SocketSupply + "-" +
					B1CosmesisSupply;

		}


		/// <summary>
		/// Only another B1JobType can match. Code and level must be equal. For system type, socket
		/// supply and cosmesis supply, a null or empty value on one side also matches "NA" on the
		/// other. So system "" against "NA" is equal, while "X" against "NA" is not.
		/// </summary>
		public override bool Equals(object obj) 
		{ 
			if (obj != null && obj is B1JobType) 
			{
				B1JobType aB1Bype = (B1JobType)obj;
				if (this.B1JobTypeCode == aB1Bype.B1JobTypeCode &&
					this.B1Level == aB1Bype.B1Level &&
					(this.B1SystemType == aB1Bype.B1SystemType || (string.IsNullOrEmpty(this.B1SystemType) && aB1Bype.B1SystemType == "NA" || string.IsNullOrEmpty(aB1Bype.B1SystemType) && this.B1SystemType == "NA"))  &&
					(this.B1SocketSupply == aB1Bype.B1SocketSupply || (string.IsNullOrEmpty(this.B1SocketSupply) && aB1Bype.B1SocketSupply == "NA" || string.IsNullOrEmpty(aB1Bype.B1SocketSupply) && this.B1SocketSupply == "NA")) &&
					(this.B1CosmesisSupply == aB1Bype.B1CosmesisSupply || (string.IsNullOrEmpty(this.B1CosmesisSupply) && aB1Bype.B1CosmesisSupply == "NA" || string.IsNullOrEmpty(aB1Bype.B1CosmesisSupply) && this.B1CosmesisSupply == "NA"  ))
					)
				{
					return true;
				} 
				else
					return false;
			}
			return false;
		}
	}
}

using System;

namespace MELTAZA.ELNOREN
{
	/// <summary>
	/// UserMessageException contains two types of description: a user description and a user solution.
	/// The user description should be suitable for the a front-line police officer, who is unlikely to
	/// have a technical background.  The messages should explan what may have happened and why the
	/// application stopped working (as opposed to just saying that it cannot work).
	/// </summary>
	public class UserMessageException:ApplicationException
	{
		#region properties
		private string userProblemMessage;
		private string userSolutionMessage;
		#endregion


		/// <summary>
		/// sets the detail message
		/// </summary>
		/// <param name="detailMessage">
		/// For internal use. These messages should not be displayed to the user. They will be helpful for
		/// technical support when fixing a problem.
		/// </param>
		public UserMessageException(string detailMessage):base(detailMessage)
		{
		}

		/// <summary>
		/// The message is empty, so DetailMessage is empty and the user problem and solution texts
		/// stay null.
		/// </summary>
		public UserMessageException(System.Exception innerException)
			:base(string.Empty, innerException)
		{
		}

		public UserMessageException (string detailMessage, System.Exception innerException)
			:base(detailMessage, innerException)
		{
		}


		/// <summary>
		/// Initializes a new instance of the UserMessageException class.
		/// </summary>
		/// <param name="UserProblemMessage">
		/// The message to show to users to explain what has gone wrong (what but not how).
		/// </param>
		/// <param name="UserSolutionMessage">
		/// The message to show to users to explain how they can resolve the problem.
		/// </param>
		/// <param name="detailMessage">
		/// For internal use. These messages should not be displayed to the user. They will be helpful for
		/// technical support when fixing a problem.
		/// </param>
		public UserMessageException(string userProblemMessage, string userSolutionMessage, string detailMessage)
			:this(userProblemMessage, userSolutionMessage, detailMessage, null)
		{

		}

		/// <summary>
		/// Initializes a new instance of the UserMessageException class.
		/// </summary>
		/// <param name="UserProblemMessage">
		/// The message to show to users to explain what has gone wrong (what but not how).
		/// </param>
		/// <param name="UserSolutionMessage">
		/// The message to show to users to explain how they can resolve the problem.
		/// </param>
		/// <param name="detailMessage">
		/// For internal use. These messages should not be displayed to the user. They will be helpful for
		/// technical support when fixing a problem.
		/// </param>
		/// <param name="innerException">
		/// The inner exception object that might help supporting developers, on rare occations. 
		/// </param>
		public UserMessageException(string userProblemMessage, string userSolutionMessage, string detailMessage, Exception innerException)
			:base(detailMessage, innerException)
		{
			// These two are only set by this constructor and the three-argument one that chains to
			// it; the other constructors leave them null.
			this.userProblemMessage = userProblemMessage;
			this.userSolutionMessage = userSolutionMessage;
		}


		#region public methods
		/// <summary>
		/// The message to show to users to explain what has gone wrong (what but not how).
		/// </summary>
		#region DET:{BeginRegion=Property}
		public string UserProblemMessage
		{
			get { return this.userProblemMessage; }
		}
		#endregion


		/// <summary>
		/// The message to show to users to explain how they can resolve the problem.
		/// </summary>
		#region DET:{BeginRegion=Property}
		public string UserSolutionMessage
		{
			get { return this.userSolutionMessage; }
		}
		#endregion

		/// <summary>
		/// For internal use. These messages should not be displayed to the user. They will be helpful for
		/// technical support when fixing a problem.
		/// </summary>
		#region DET:{BeginRegion=Property}
		public string DetailMessage
		{
			// Comes from the message given to the base exception, so this is the detailMessage
			// argument.
			get { return base.Message; }
		}
		#endregion

		/// <summary>
		/// This is the string that will get output to the output pane with a message box.
		/// </summary>
		/// <returns>
		/// A splitter formatted string for the UserMessageException class. 
		/// </returns>
		public override string ToString()
		{
			// The problem line is always written, even when the problem text is null or empty.
			string s = "Problem: " + this.UserProblemMessage;

			// The solution line is left out when there is no solution text, so it never shows a
			// bare label.
			if ((this.UserSolutionMessage != null) && (this.UserSolutionMessage != ""))
			{
				s += Environment.NewLine + "Solutions: " + this.UserSolutionMessage;
			}

			s += Environment.NewLine + "Details: " + this.DetailMessage;
			// The base text adds the exception type, the detail message again, any inner
			// exceptions and the stack trace.
			s += Environment.NewLine + Environment.NewLine + base.ToString();

			return s;
		}
		#endregion
	}
}

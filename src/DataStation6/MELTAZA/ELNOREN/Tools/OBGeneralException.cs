/*
 * Holds an error message together with two user-facing texts, one describing the problem and one a
 * suggested solution. Either constructor sets both texts, and outside code can only read them
 * afterwards. The second constructor passes the inner exception to the base, so the causing error
 * stays in the chain.
 */
using System;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Represents errors that are not otherwise defined.
    /// </summary>
    public class OBGeneralException : Exception
    {
        public OBGeneralException(string friendlyProblemDescription, string friendlySolutionDescription, string message)
            : base(message)
        {
            this.FriendlyProblemDescription = friendlyProblemDescription;
            this.FriendlySolutionDescription = friendlySolutionDescription;
        }

        public OBGeneralException(string friendlyProblemDescription, string friendlySolutionDescription, string message, Exception innerException)
            : base(message, innerException)
        {
            this.FriendlyProblemDescription = friendlyProblemDescription;
            this.FriendlySolutionDescription = friendlySolutionDescription;
        }

        public string FriendlyProblemDescription { get; private set; }

        public string FriendlySolutionDescription { get; private set; }

        public override string ToString()
        {
            string baseString = base.ToString();
            // Puts the two texts first as labelled lines, so logs show them ahead of the usual
            // type, message and stack trace; a null text just leaves its label empty.
            baseString = "Problem: " + FriendlyProblemDescription + Environment.NewLine + "Solution: " + FriendlySolutionDescription + Environment.NewLine + baseString;
            return baseString;
        }
    }
}

using System.Collections.Generic;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Represents a message to report to the host.
    /// </summary>
    public interface IUserMessage
    {
        /// <summary>
        /// Gets or Sets the text of the message.
        /// </summary>
        string MessageText { get; set; }

        /// <summary>
        /// determines the order of the message in relation to other messages.
        /// </summary>
        double DisplayOrder { get; set; }

        /// <summary>
        /// The plugin that is attempting to report a message.
        /// </summary>
        IDSPlugin SourcePlugin { get; set; }

        /// <summary>
        /// Whether a message can be merged with other messages that are reported at the same time.
        /// </summary>
        bool AllowMerging { get; set; }

        /// <summary>
        /// Represents the message validity.
        /// </summary>
        ValidityStatus ValidityIndicator { get; set; }
    }



    /// <summary>
    /// Represents a custom user button in a messagebox.
    /// </summary>
    public interface IUserMessageBoxButton
    {
        /// <summary>
        /// Represents returned value when a user message box is closed.
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// The caption of the button.
        /// </summary>
        string DisplayText { get; set; }

        /// <summary>
        /// Provides a means to determine the order in which the buttons are shown.
        /// </summary>
        double DisplayOrder { get; set; }
    }

    /// <summary>
    /// Represents messages to report to the host.
    /// </summary>
    public interface IUserMessages
    {
        /// <summary>
        /// Collection of messages to be reported.
        /// </summary>
        IList<IUserMessage> Messages { get; }

        /// <summary>
        /// Messages sorted by DisplayOrder. Has to be sorted for custom messages.
        /// </summary>
        IList<IUserMessage> SortedMessages { get; }

        /// <summary>
        /// The header for the messages. 
        /// </summary>
        string Header { get; set; }


        /// <summary>
        /// The number of messages in this entity.
        /// </summary>
        int Count { get; }
    
        /// <summary>
        /// Enables adding a new message.
        /// </summary>
        /// <returns></returns>
        IUserMessage NewMessage();

        /// <summary>
        /// Enables adding a new message with defined values.
        /// </summary>
        /// <param name="message"></param>
        void AddMessage(IUserMessage message);

        /// <summary>
        /// Enables adding a new message with defined values.
        /// </summary>
        /// <param name="messageText"></param>
        /// <param name="validityIndicator"></param>
        /// <returns></returns>
        IUserMessage AddMessage(string messageText, ValidityStatus validityIndicator);

        ///<summary>
        ///Enables adding a new button.
        /// </summary>
        /// <returns></returns>
        IUserMessageBoxButton NewButton();

        /// <summary>
        ///Enables adding a new button.
        /// </summary>
        /// <returns></returns>
        void AddButton(IUserMessageBoxButton button);
        
        /// <summary>
        ///Enables adding a new button.
        /// </summary>
        /// <returns></returns>
        IUserMessageBoxButton AddButton(string key, string displayText);


        /// <summary>
        /// Buttons to display in message box.
        /// </summary>
        IList<IUserMessageBoxButton> Buttons { get; }

        /// <summary>
        /// Buttons sorted by DisplayOrder. Has to be sorted for custom messages.
        /// </summary>
        IList<IUserMessageBoxButton> SortedButtons { get; }


        /// <summary>
        /// Whether there are custom buttons.
        /// </summary>
        bool HasCustomButtons { get; }

        /// <summary>
        /// Represents the amalgamated severity of all the messages.
        /// </summary>
        ValidityStatus OverallStatus { get; set; }

        /// <summary>
        /// Represents the string of all the messages merged into a single string.
        /// </summary>
        string MergedMessages { get; }

        /// <summary>
        /// Sets whether the Overall status is automatically calculated each time the collection changes or its removed.
        /// If its turned off, the caller would need to set the value.
        /// </summary>
        bool AutoCalculateOverallStatus { get; set; }


    }
}

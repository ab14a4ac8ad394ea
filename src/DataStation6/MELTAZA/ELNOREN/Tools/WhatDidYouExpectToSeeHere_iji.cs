/*
 * Defines the outcomes of a login prompt and of a save-changes prompt, each member given a fixed
 * integer value.
 */
using System.Windows;
using MELTAZA.ELNOREN.Plugins;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;

using System.Windows.Resources;
using System.Diagnostics.CodeAnalysis;

namespace MELTAZA.ELNOREN.Tools
	{
		public enum LoginResponse
			{
				Login = 0, Logout = 1, Cancel = 2
			}

		public enum SaveChangeOption
			{
				NoAction = -1, Cancel = 0, NoSave = 1, Save = 2, SaveAndSign = 3
			}
	}

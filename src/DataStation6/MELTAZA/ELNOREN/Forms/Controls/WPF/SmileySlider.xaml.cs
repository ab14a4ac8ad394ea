/*
 * A Slider that snaps to whole ticks from its default Minimum of 0 up to 10, with a ShowSmileys
 * flag and command handlers that move the value one step, finding the slider as the
 * TemplatedParent of the control that raised the command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
	/// <summary>
	/// Interaction logic for SmileySlider.xaml
	/// </summary>
	public partial class SmileySlider : Slider
	{
		public static readonly DependencyProperty ShowSmileysProperty = DependencyProperty.Register(
			"ShowSmileys", typeof(bool), typeof(SmileySlider));

		public bool ShowSmileys
		{
			get { return (bool) GetValue(ShowSmileysProperty); }
			set { SetValue(ShowSmileysProperty, value); }
		}

		public SmileySlider()
		{
			this.InitializeComponent();
			this.IsSnapToTickEnabled = true;
			this.Maximum = 10.0;
		}

		private void MakeSadderCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// CanExecute stays false unless the source is a control templated by a Slider below
			// Maximum; at Value 10 with Maximum 10 the command is disabled.
			if (e.Source is Control)
			{
				var s = ((Control)e.Source).TemplatedParent as Slider;
				if (s != null)
				{
					if (s.Value < s.Maximum)
					{
						e.CanExecute = true;
					}
				}
			}
		}

		private void MakeSadderCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Source is Control)
			{
				var s = ((Control)e.Source).TemplatedParent as Slider;
				if (s != null)
				{
					if (s.Value < s.Maximum)
					{
						// Rechecks the limit so Value never passes Maximum.
						s.Value++;
					}
				}
			}
		}

		private void MakeHappierCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (e.Source is Control)
			{
				var s = ((Control)e.Source).TemplatedParent as Slider;
				if (s != null)
				{
					if (s.Value > s.Minimum)
					{
						e.CanExecute = true;
					}
				}
			}
		}

		private void MakeHappierCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Source is Control)
			{
				var s = ((Control)e.Source).TemplatedParent as Slider;
				if (s != null)
				{
					if (s.Value > s.Minimum)
					{
						// Mirrors MakeSadder, lowering Value and stopping at Minimum.
						s.Value--;
					}
				}
			}
		}
	}
}

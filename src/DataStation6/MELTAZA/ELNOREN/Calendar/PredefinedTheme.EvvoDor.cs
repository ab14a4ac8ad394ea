/*
 * Builds one complete calendar theme: it creates a new PredefinedTheme and fills its style fields
 * with WPF Style objects for the month, month-range, week-range, list, timetable and resource
 * views and for scheduled items. A frozen drop-shadow effect and a pair of orange today/now
 * brushes are made first, because later styles reuse those same instances. Every block then
 * follows one pattern: construct a Style for a target type, add setters, call Seal, and store the
 * result in a field of evvoDorTheme, reusing the local s for each block. Settings styles carry
 * sizes, formats and behaviour flags, while CalendarStyle styles carry fonts, margins, borders and
 * brushes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using MindFusion.Scheduling.Wpf;

namespace MELTAZA.ELNOREN.Calendar {
    /// <summary>
	/// Provides instances of predefined visual themes for MindFusion.Scheduling.Calendar.
	/// </summary>
	internal sealed partial class PredefinedTheme : Theme {
		// -----------------------------------------------------------------
		//	Initializers
		// -----------------------------------------------------------------
		#region Initializers.
        private static void InitializeThemeEvvoDor() {
            // A fresh instance is assigned before any style is built, so each call replaces the
            // previous theme object instead of editing it. The field points at this object from
            // here on, so while the method runs it holds a theme whose style slots are only partly
            // filled; the slots are complete only once the final assignment at the end has run.
            evvoDorTheme = new PredefinedTheme();
            // One effect object serves as both Effect and ForegroundEffect of all four item-state
            // styles at the end of the method, eight setters in all. It is configured as a shadow
            // offset by 2 units, blurred over a radius of 7, in an opaque grey-blue colour.
            DropShadowEffect itemEffect = new DropShadowEffect();
            itemEffect.ShadowDepth = 2;
            itemEffect.BlurRadius = 7;
            itemEffect.Color = Color.FromArgb(255, 170, 170, 180);
            // Freezing makes the effect read-only, so none of the eight setters that share it can
            // change it under the others, and a frozen Freezable may also be used from threads
            // other than the one that created it. Any property change after this call throws, so
            // every effect setting has to come before it.
            itemEffect.Freeze();

            // Holds Colors.Orange, RGB 255,165,0, the same colour as the predefined brush on the
            // next line. Only its R, G and B components are reused below, each time paired with a
            // new alpha value.
            Color scarletRed = Colors.Orange;
            // Brushes.Orange is a shared predefined WPF brush that is already frozen, so handing
            // the same instance to several styles is harmless. marker becomes the outline brush
            // for today in the month, week-range and list cells and for the now indicator in the
            // timetable.
            Brush marker = Brushes.Orange;
            // The fill runs from fully transparent orange (alpha 0) to orange at alpha 130, which
            // is 130/255, about 51 percent opacity. The angle argument is 90 here; the item line
            // brushes near the end pass 0 in the same slot. markerFill is always paired with
            // marker wherever a today or now highlight is set.
            Brush markerFill = CreateLinearGradientBrush(
                Color.FromArgb(0, scarletRed.R, scarletRed.G, scarletRed.B),
                Color.FromArgb(130, scarletRed.R, scarletRed.G, scarletRed.B),
                90);

            // s is reused for every style in the method. Each block assigns it a brand-new Style
            // before adding setters, so no setter is ever added to a style that has already been
            // sealed and stored in a theme field.
            Style s;

            // month settings
            s = new Style(typeof(MonthSettings));
            // Enum values throughout are given as integer casts instead of named members, so what
            // they select depends entirely on the numeric values of the library's enums. A cast
            // compiles even when the number matches no declared member, so look up the enum before
            // changing any of these numbers.
            s.Setters.Add(new Setter(MonthSettings.HeaderStylesProperty, (MonthHeaderStyles)17));
            s.Setters.Add(new Setter(MonthSettings.ShowDayOfWeekProperty, true));
            s.Setters.Add(new Setter(MonthSettings.WeekHeaderStyleProperty, (MonthWeekHeaderStyle)0));
            s.Setters.Add(new Setter(MonthSettings.ShowPaddingDaysProperty, true));
            // These sizes are plain int literals. A Setter value has to be valid for the
            // dependency property's declared type, so an int is only correct where the property
            // itself is typed int; FontSize further down needs an explicit double cast for exactly
            // that reason.
            s.Setters.Add(new Setter(MonthSettings.MainHeaderHeightProperty, 24));
            s.Setters.Add(new Setter(MonthSettings.SubHeaderHeightProperty, 16));
            s.Setters.Add(new Setter(MonthSettings.WeekNumbersHeaderWidthProperty, 16));
            // Custom .NET date pattern: full month name, a comma, a space and the four-digit year.
            // The month-range settings further down use the same pattern for their title, so both
            // title bars render dates the same way.
            s.Setters.Add(new Setter(MonthSettings.TitleFormatProperty, "MMMM, yyyy"));
            s.Setters.Add(new Setter(MonthSettings.DayOfWeekFormatProperty, (DayOfWeekFormat)1));
            s.Setters.Add(new Setter(MonthSettings.WeekHeaderFormatProperty, "%w"));
            s.Setters.Add(new Setter(MonthSettings.RotateWeekHeaderTextsProperty, false));
            s.Setters.Add(new Setter(MonthSettings.LeadingWeekCountProperty, 0));
            s.Setters.Add(new Setter(MonthSettings.TrailingWeekCountProperty, 0));
            s.Setters.Add(new Setter(MonthSettings.CellLayoutProperty, (MonthCellLayout)1));
            // Seal has to follow the last setter: once sealed, a Style rejects any further change
            // with an InvalidOperationException. That is why each block builds a new Style rather
            // than editing the previous one.
            s.Seal();
            evvoDorTheme.month = s;


            // month style
            s = new Style(typeof(CalendarStyle));
            // A new FontFamily object is created in every block, all naming Arial, so switching
            // the theme's font means editing each style separately; no shared variable holds the
            // family.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            // FontSize is a double property, so the literal is cast; a boxed int would not be a
            // valid value for it. Sizes follow one scheme in this theme: 8 for view bodies and
            // cells, 11 for sub-headers, cell headers and items, 12 bold for main headers.
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.Black));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            // Margin, ContentMargin and BorderThickness are all zero, so the month body fills its
            // slot without gaps. The grey border brush set next is therefore not drawn at all
            // while the thickness stays 0.
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 128, 128, 128))));
            // Color.FromRgb always gives alpha 255, so this light blue background is opaque. The
            // same RGB 184,213,250 is used again for the timetable body, the resource-view body
            // and the resource-view cells.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateSolidBrush(
                Color.FromRgb(184, 213, 250))));
            s.Seal();
            evvoDorTheme.monthStyle = s;


            // header styles
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)12));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Bold));
            // White text sits on the dark gradient set below. Bold weight at size 12 marks this as
            // a main header, against the regular 11-point sub-header style built right after it.
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            // A one-unit border in dark navy 39,44,63 frames the header. The same border colour
            // recurs in the sub-header, list, timetable, timeline and resource-view header styles,
            // so a colour change has to be made in each of them.
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            // Vertical gradient: the points run from top centre to bottom centre in relative
            // coordinates. Stops sit at 0, 0.49, 0.51 and 1, and the two middle stops are only
            // 0.02 apart, so the colour jumps from 82,92,107 to 46,58,78 across a thin band at
            // mid-height, giving a lighter top half and a darker bottom half.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            // FillBrush gets the same four stops, but from a separate CreateUnevenGradient call,
            // so it is a distinct brush object. Changing the Background colours alone leaves
            // FillBrush as it was; both setters have to be edited together to keep them matching.
            s.Setters.Add(new Setter(CalendarStyle.FillBrushProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Seal();
            // Stored as the month view's main header. An identical block, with the twin Background
            // and FillBrush gradients, is repeated later for the month-range, week-range,
            // list-view and timetable main headers.
            evvoDorTheme.monthHeaderStyle = s;

            // Sub-header style: regular 11-point white text on a flat dark grey (94,94,94) instead
            // of a gradient, with the same navy one-unit border as the main header.
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            // A top margin of 1 leaves a one-unit gap between this row and the header above it,
            // while the left, right and bottom edges stay flush.
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 1, 0, 0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, new SolidColorBrush(
                Color.FromArgb(255, 94, 94, 94))));
            s.Seal();
            evvoDorTheme.monthSubHeaderStyle = s;


            // month day settings
            s = new Style(typeof(CellSettings));
            // When used as a .NET DateTime format, a lone "d" would select the standard short-date
            // pattern, while "d " with its trailing space is a custom pattern. It yields the day
            // of the month without a leading zero followed by a space, so a cell shows 7 rather
            // than a full date. All three day formats here are the same.
            s.Setters.Add(new Setter(CellSettings.FirstDayOfMonthFormatProperty, "d "));
            s.Setters.Add(new Setter(CellSettings.FirstDayOfYearFormatProperty, "d "));
            s.Setters.Add(new Setter(CellSettings.GeneralFormatProperty, "d "));
            // HeaderSize on the next line reserves 20 units for the cell header, and RotateHeader
            // false keeps its text horizontal; which edge the header sits on comes from the raw
            // Position cast.
            s.Setters.Add(new Setter(CellSettings.HeaderPositionProperty, (Position)2));
            s.Setters.Add(new Setter(CellSettings.HeaderSizeProperty, 20));
            s.Setters.Add(new Setter(CellSettings.RotateHeaderProperty, false));
            // Today marking is switched on and uses the shared marker and markerFill objects. The
            // week-range and list-view cell settings repeat these same four setters with the same
            // objects, so all three views highlight today identically.
            s.Setters.Add(new Setter(CellSettings.ShowTodayProperty, true));
            s.Setters.Add(new Setter(CellSettings.TodayBrushProperty, marker));
            s.Setters.Add(new Setter(CellSettings.TodayFillBrushProperty, markerFill));
            s.Seal();
            evvoDorTheme.monthDaySettings = s;


            // month day style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.Black)));
            // TextAlignment is Left while HorizontalAlignment stays Center, unlike the centred
            // text of the headers. The week-range, list-view, timetable and resource-view cell
            // styles use the same Left setting.
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Left));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            // Only the right and bottom margins are 1. When cells sit side by side, each
            // neighbouring pair is separated by a single unit instead of two, and the outer left
            // and top edges stay flush with the view.
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 1, 1)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            // Alpha 0 makes both the border brush and the background fully transparent, so
            // whatever the month style paints behind the cells shows through them.
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(0, 0, 0, 0))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, new SolidColorBrush(
                Color.FromArgb(0, 0, 0, 0))));
            s.Seal();
            evvoDorTheme.monthDaySettingsStyle = s;


            // wkd header styles
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            // Day-header style: 11-point white on a grey gradient. A bottom-only border of 1 in
            // 89,95,103 plus a bottom margin of 2 draws a line under the header and leaves two
            // units between it and the cell area below.
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.White));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 0, 2)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 89, 95, 103))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            // Four grey stops, 161 at the top, 144 at 0.4, 85 at 0.6 and 133 at the bottom. The
            // dark change is spread over the middle fifth of the height, softer than the 0.02-wide
            // band in the main header gradient.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 161, 161, 161), 0d,
                Color.FromArgb(255, 144, 144, 144), 0.4,
                Color.FromArgb(255, 85, 85, 85), 0.6,
                Color.FromArgb(255, 133, 133, 133), 1d)));
            s.Seal();
            evvoDorTheme.monthDaySettingsHeaderStyle = s;


            // month padding days style
            s = new Style(typeof(CalendarStyle));
            // Padding-day cells use the same values as the regular day cells above except for the
            // border brush, which is solid purple. With BorderThickness 0 that colour is not drawn
            // unless the thickness is raised.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.Black)));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Left));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 1, 1)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(Colors.Purple)));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, new SolidColorBrush(
                Color.FromArgb(0, 0, 0, 0))));
            s.Seal();
            evvoDorTheme.monthPaddingDaysStyle = s;


            // pdd header styles
            s = new Style(typeof(CalendarStyle));
            // Same layout as the day-header style, but each gradient stop is lighter (193, 176,
            // 117 and 165 against 161, 144, 85 and 133) and the bottom border uses a lighter
            // blue-grey, which sets these headers apart from headers of days in the shown month.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.White));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 0, 2)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 129, 135, 153))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 193, 193, 193), 0d,
                Color.FromArgb(255, 176, 176, 176), 0.4,
                Color.FromArgb(255, 117, 117, 117), 0.6,
                Color.FromArgb(255, 165, 165, 165), 1d)));
            s.Seal();
            evvoDorTheme.monthPaddingDaysHeaderStyle = s;


            // month selected elements style
            s = new Style(typeof(CalendarStyle));
            // Selected-cell overlay for the month view. The margins of 1 on the right and bottom
            // match the day cells, so the overlay covers exactly the same area as the cell it
            // marks.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.Black));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 1, 1)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 89, 95, 103))));
            // Runs from black to dark grey 50,50,50, both at alpha 48, about 19 percent opacity,
            // so a selected cell is shaded while its content stays visible. The same overlay
            // gradient is repeated for selected elements in the week-range, list, timetable and
            // resource views.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(48, 0, 0, 0), 0d,
                Color.FromArgb(48, 50, 50, 50), 1d)));
            s.Seal();
            evvoDorTheme.monthSelectedElementsStyle = s;


            // msel header style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 0, 2)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 89, 95, 103))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            // Green four-stop gradient at alpha 222, about 87 percent opacity. The RGB values
            // match the selected-item background near the end of the method, which uses them at
            // full opacity, so selected headers and selected items share one green.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(222, 143, 196, 132), 0d,
                Color.FromArgb(222, 84, 181, 100), 0.4,
                Color.FromArgb(222, 14, 116, 0), 0.6,
                Color.FromArgb(222, 57, 213, 18), 1d)));
            s.Seal();
            evvoDorTheme.monthSelectedElementsHeaderStyle = s;

            s = new Style(typeof(MonthRangeSettings));
            // Month-range layout: 4 months, 2 per row, 2 visible rows, so 2 × 2 = 4 and the grid
            // holds exactly the configured months. ScrollInterval is also 4, equal to the month
            // count, and HeaderHeight 32 is taller than the month view's 24-unit main header.
            s.Setters.Add(new Setter(MonthRangeSettings.HeaderHeightProperty, 32));
            s.Setters.Add(new Setter(MonthRangeSettings.HeaderStylesProperty, (MonthRangeHeaderStyles)241));
            s.Setters.Add(new Setter(MonthRangeSettings.MonthSpacingProperty, new Thickness(1)));
            s.Setters.Add(new Setter(MonthRangeSettings.MonthsPerRowProperty, 2));
            s.Setters.Add(new Setter(MonthRangeSettings.NumberOfMonthsProperty, 4));
            s.Setters.Add(new Setter(MonthRangeSettings.ScrollIntervalProperty, 4));
            // Same full-month-and-year pattern as the single month view, with " - " given as the
            // separator string on the next line.
            s.Setters.Add(new Setter(MonthRangeSettings.TitleFormatProperty, "MMMM, yyyy"));
            s.Setters.Add(new Setter(MonthRangeSettings.TitleSeparatorProperty, " - "));
            s.Setters.Add(new Setter(MonthRangeSettings.VisibleRowsProperty, 2));
            s.Seal();
            evvoDorTheme.monthRange = s;


            // month range style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.Black));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 128, 128, 128))));
            // Symmetric vertical grey gradient: 186,186,188 at both ends and 204 grey at the
            // centre, so the middle is the lightest part. The week-range and list-view body styles
            // use this identical gradient.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 186, 186, 188), 0d,
                Color.FromArgb(255, 204, 204, 204), 0.5,
                Color.FromArgb(255, 186, 186, 188), 1d)));
            s.Seal();
            evvoDorTheme.monthRangeStyle = s;


            // mses header styles
            s = new Style(typeof(CalendarStyle));
            // Main header of the month range, copied value for value from the month header block,
            // including separate Background and FillBrush gradient objects.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)12));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Bold));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.FillBrushProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Seal();
            evvoDorTheme.monthRangeHeaderStyle = s;


            // wkr settings
            s = new Style(typeof(WeekRangeSettings));
            // Three header heights are set for the week range: 18 for day names, 32 for the time
            // period and 0 for the reference header, so the last takes no space. One column and
            // five rows are visible.
            s.Setters.Add(new Setter(WeekRangeSettings.DayNamesHeaderHeightProperty, 18));
            s.Setters.Add(new Setter(WeekRangeSettings.DayOfWeekFormatProperty, (DayOfWeekFormat)1));
            // Both the even-month and odd-month brushes are fully transparent SolidColorBrushes,
            // so whatever they paint adds no visible colour; the list view later sets its week
            // brushes to null instead, which means no brush at all.
            s.Setters.Add(new Setter(WeekRangeSettings.EvenMonthsBrushProperty, new SolidColorBrush(Color.FromArgb(0, 0, 0, 0))));
            s.Setters.Add(new Setter(WeekRangeSettings.GroupWeekendsProperty, true));
            s.Setters.Add(new Setter(WeekRangeSettings.GroupWeekendsTitleSeparatorProperty, "/"));
            s.Setters.Add(new Setter(WeekRangeSettings.OddMonthsBrushProperty, new SolidColorBrush(Color.FromArgb(0, 0, 0, 0))));
            s.Setters.Add(new Setter(WeekRangeSettings.ReferenceHeaderHeightProperty, 0));
            s.Setters.Add(new Setter(WeekRangeSettings.ShowDayOfWeekProperty, true));
            s.Setters.Add(new Setter(WeekRangeSettings.TimePeriodHeaderHeightProperty, 32));
            // Custom .NET pattern: two-digit day with a leading zero, a space and the abbreviated
            // month name; " - " is set as the title separator right after.
            s.Setters.Add(new Setter(WeekRangeSettings.TitleFormatProperty, "dd MMM"));
            s.Setters.Add(new Setter(WeekRangeSettings.TitleSeparatorProperty, " - "));
            s.Setters.Add(new Setter(WeekRangeSettings.ViewStyleProperty, (WeekRangeViewStyle)0));
            s.Setters.Add(new Setter(WeekRangeSettings.VisibleColumnsProperty, 1));
            s.Setters.Add(new Setter(WeekRangeSettings.VisibleRowsProperty, 5));
            s.Seal();
            evvoDorTheme.weekRange = s;


            // week range style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.Black));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 128, 128, 128))));
            // Body of the week range, with the same light-centred grey gradient as the month-range
            // body.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 186, 186, 188), 0d,
                Color.FromArgb(255, 204, 204, 204), 0.5,
                Color.FromArgb(255, 186, 186, 188), 1d)));
            s.Seal();
            evvoDorTheme.weekRangeStyle = s;


            // wkr header styles
            s = new Style(typeof(CalendarStyle));
            // Week-range main header, the same values as the month and month-range main headers:
            // bold 12-point white text, navy border and the split two-tone gradient on both
            // Background and FillBrush.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)12));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Bold));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.FillBrushProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Seal();
            evvoDorTheme.weekRangeHeaderStyle = s;


            // wkr sub header styles
            s = new Style(typeof(CalendarStyle));
            // Week-range sub-header, matching the month sub-header: flat dark grey, a one-unit
            // navy border and a one-unit top margin.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 1, 0, 0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, new SolidColorBrush(
                Color.FromArgb(255, 94, 94, 94))));
            s.Seal();
            evvoDorTheme.weekRangeSubHeaderStyle = s;


            // wkr cell settings
            s = new Style(typeof(CellSettings));
            // Cell settings identical to the month day settings, including the shared today marker
            // brushes, so today looks the same in both views.
            s.Setters.Add(new Setter(CellSettings.FirstDayOfMonthFormatProperty, "d "));
            s.Setters.Add(new Setter(CellSettings.FirstDayOfYearFormatProperty, "d "));
            s.Setters.Add(new Setter(CellSettings.GeneralFormatProperty, "d "));
            s.Setters.Add(new Setter(CellSettings.HeaderPositionProperty, (Position)2));
            s.Setters.Add(new Setter(CellSettings.HeaderSizeProperty, 20));
            s.Setters.Add(new Setter(CellSettings.RotateHeaderProperty, false));
            s.Setters.Add(new Setter(CellSettings.ShowTodayProperty, true));
            s.Setters.Add(new Setter(CellSettings.TodayBrushProperty, marker));
            s.Setters.Add(new Setter(CellSettings.TodayFillBrushProperty, markerFill));
            s.Seal();
            evvoDorTheme.weekRangeCellSettings = s;


            // wkr cell settings style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.Black)));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Left));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            // Unlike the month day cells, these cells have no right or bottom margin, so
            // neighbouring week-range cells touch; border and background are transparent.
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(0, 0, 0, 0))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, new SolidColorBrush(
                Color.FromArgb(0, 0, 0, 0))));
            s.Seal();
            evvoDorTheme.weekRangeCellSettingsStyle = s;


            // wkrcs header styles
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.White));
            // Compared with the month day header, this header aligns right and has a ContentMargin
            // of 3 on every side, which keeps right-aligned text three units off the cell edge;
            // the grey gradient and bottom line are the same.
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 0, 2)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(3)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(Color.FromArgb(255,
                89, 95, 103))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Right));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 161, 161, 161), 0d,
                Color.FromArgb(255, 144, 144, 144), 0.4,
                Color.FromArgb(255, 85, 85, 85), 0.6,
                Color.FromArgb(255, 133, 133, 133), 1d)));
            s.Seal();
            evvoDorTheme.weekRangeCellSettingsHeaderStyle = s;


            // wkr selected element styles
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.Black));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            // Selection overlay for week-range cells; margin 0 matches the week-range cell style,
            // so the overlay covers the cell exactly.
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 89, 95, 103))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(48, 0, 0, 0), 0d,
                Color.FromArgb(48, 50, 50, 50), 1d)));
            s.Seal();
            evvoDorTheme.weekRangeSelectedElementsStyle = s;


            // wkrcs header styles
            s = new Style(typeof(CalendarStyle));
            // This block is stored as weekRangeSelectedElementsHeaderStyle. It keeps the right
            // alignment and ContentMargin of 3 of the week-range cell header but replaces the grey
            // gradient with the translucent green selection gradient.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 0, 2)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(3)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(Color.FromArgb(255,
                89, 95, 103))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Right));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(222, 143, 196, 132), 0d,
                Color.FromArgb(222, 84, 181, 100), 0.4,
                Color.FromArgb(222, 14, 116, 0), 0.6,
                Color.FromArgb(222, 57, 213, 18), 1d)));
            s.Seal();
            evvoDorTheme.weekRangeSelectedElementsHeaderStyle = s;

            s = new Style(typeof(ListViewSettings));
            // List view: 14 cells in total, 7 visible at a time, 7 sub-header divisions and one
            // column. Snapping, free drag, virtual item space, group headers and navigation
            // buttons are all off, and the even and odd week brushes are null.
            s.Setters.Add(new Setter(ListViewSettings.CellUnitsProperty, (TimeUnit)3));
            s.Setters.Add(new Setter(ListViewSettings.EnableSnappingProperty, false));
            s.Setters.Add(new Setter(ListViewSettings.EnableVirtualItemSpaceProperty, false));
            s.Setters.Add(new Setter(ListViewSettings.EvenWeeksBrushProperty, null));
            s.Setters.Add(new Setter(ListViewSettings.FreeDragProperty, false));
            s.Setters.Add(new Setter(ListViewSettings.GroupHeaderSizeProperty, 24));
            s.Setters.Add(new Setter(ListViewSettings.HeaderSizeProperty, 32));
            s.Setters.Add(new Setter(ListViewSettings.HeaderStylesProperty, (ListViewHeaderStyles)241));
            s.Setters.Add(new Setter(ListViewSettings.ItemOrientationProperty, (Orientation)0));
            s.Setters.Add(new Setter(ListViewSettings.NumberOfCellsProperty, 14));
            s.Setters.Add(new Setter(ListViewSettings.OddWeeksBrushProperty, null));
            s.Setters.Add(new Setter(ListViewSettings.OrientationProperty, (Orientation)0));
            s.Setters.Add(new Setter(ListViewSettings.RotateHeaderTextsProperty, false));
            s.Setters.Add(new Setter(ListViewSettings.ScrollStepProperty, 1));
            s.Setters.Add(new Setter(ListViewSettings.ShowGroupHeaderProperty, false));
            s.Setters.Add(new Setter(ListViewSettings.ShowNavigationButtonsProperty, false));
            s.Setters.Add(new Setter(ListViewSettings.SnapUnitProperty, (TimeUnit)0));
            s.Setters.Add(new Setter(ListViewSettings.SnapUnitCountProperty, 1));
            s.Setters.Add(new Setter(ListViewSettings.SubHeaderDivisionsProperty, 7));
            s.Setters.Add(new Setter(ListViewSettings.SubHeaderSizeProperty, 24));
            s.Setters.Add(new Setter(ListViewSettings.SubTitleFormatProperty, "ddd"));
            // The pattern contains a newline escape, so each title takes two lines: abbreviated
            // day name with a comma, then two-digit day and abbreviated month. HeaderSize 32
            // leaves more height for it than the 24-unit sub-header that shows only the
            // abbreviated day name.
            s.Setters.Add(new Setter(ListViewSettings.TitleFormatProperty, "ddd,\ndd MMM"));
            s.Setters.Add(new Setter(ListViewSettings.TotalLaneCountProperty, 0));
            s.Setters.Add(new Setter(ListViewSettings.VisibleCellsProperty, 7));
            s.Setters.Add(new Setter(ListViewSettings.VisibleColumnsProperty, 1));
            s.Seal();
            evvoDorTheme.listView = s;


            // listView style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.Black));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            // The only difference from the week-range body style is a ContentMargin of 1 at the
            // top, which shifts content down by one unit.
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0, 1, 0, 0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 128, 128, 128))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 186, 186, 188), 0d,
                Color.FromArgb(255, 204, 204, 204), 0.5,
                Color.FromArgb(255, 186, 186, 188), 1d)));
            s.Seal();
            evvoDorTheme.listViewStyle = s;


            // list view header style
            s = new Style(typeof(CalendarStyle));
            // List-view main header: regular weight at 11 points rather than the bold 12 of the
            // other main headers, with the same navy border and twin gradients.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.FillBrushProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Seal();
            evvoDorTheme.listViewHeaderStyle = s;


            // list view subheader style
            s = new Style(typeof(CalendarStyle));
            // List-view sub-header, the same values as the month and week-range sub-headers.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 1, 0, 0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, new SolidColorBrush(
                Color.FromArgb(255, 94, 94, 94))));
            s.Seal();
            evvoDorTheme.listViewSubHeaderStyle = s;

            s = new Style(typeof(CalendarStyle));
            // Group header style: white 11-point text, right and bottom margins of 1 and a
            // horizontal version of the two-tone gradient (left centre to right centre), with no
            // FillBrush. The list-view settings above set ShowGroupHeader to false.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 1, 1)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0, 0.5), new Point(1, 0.5),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Seal();
            evvoDorTheme.listViewGroupHeaderStyle = s;

            // list view cell settings
            s = new Style(typeof(CellSettings));
            // List cells get the same formats, header size and today marker objects as the month
            // and week-range cells.
            s.Setters.Add(new Setter(CellSettings.FirstDayOfMonthFormatProperty, "d "));
            s.Setters.Add(new Setter(CellSettings.FirstDayOfYearFormatProperty, "d "));
            s.Setters.Add(new Setter(CellSettings.GeneralFormatProperty, "d "));
            s.Setters.Add(new Setter(CellSettings.HeaderPositionProperty, (Position)2));
            s.Setters.Add(new Setter(CellSettings.HeaderSizeProperty, 20));
            s.Setters.Add(new Setter(CellSettings.RotateHeaderProperty, false));
            s.Setters.Add(new Setter(CellSettings.ShowTodayProperty, true));
            s.Setters.Add(new Setter(CellSettings.TodayBrushProperty, marker));
            s.Setters.Add(new Setter(CellSettings.TodayFillBrushProperty, markerFill));
            s.Seal();
            evvoDorTheme.listViewCellSettings = s;


            // list view cell settings style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.Black)));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Left));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            // Same as the month day cell style, including the right and bottom margins of 1.
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 1, 1)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(0, 0, 0, 0))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, new SolidColorBrush(
                Color.FromArgb(0, 0, 0, 0))));
            s.Seal();
            evvoDorTheme.listViewCellSettingsStyle = s;


            // list view cell settings header style
            s = new Style(typeof(CalendarStyle));
            // Same as the month day-header style: grey gradient, centred text and a bottom line
            // with two units of margin under it.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.White));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 0, 2)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(Color.FromArgb(255,
                89, 95, 103))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 161, 161, 161), 0d,
                Color.FromArgb(255, 144, 144, 144), 0.4,
                Color.FromArgb(255, 85, 85, 85), 0.6,
                Color.FromArgb(255, 133, 133, 133), 1d)));
            s.Seal();
            evvoDorTheme.listViewCellSettingsHeaderStyle = s;


            // list view selected element styles
            s = new Style(typeof(CalendarStyle));
            // List-view selection overlay; its right and bottom margins of 1 match the list cell
            // style so it lines up with the cell beneath.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.Black));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 1, 1)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 89, 95, 103))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(48, 0, 0, 0), 0d,
                Color.FromArgb(48, 50, 50, 50), 1d)));
            s.Seal();
            evvoDorTheme.listViewSelectedElementsStyle = s;


            // list view selected element header style
            s = new Style(typeof(CalendarStyle));
            // Translucent green header for selected list cells, centred like the list cell header
            // rather than right-aligned like the week-range one.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 0, 2)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 89, 95, 103))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(222, 143, 196, 132), 0d,
                Color.FromArgb(222, 84, 181, 100), 0.4,
                Color.FromArgb(222, 14, 116, 0), 0.6,
                Color.FromArgb(222, 57, 213, 18), 1d)));
            s.Seal();
            evvoDorTheme.listViewSelectedElementsHeaderStyle = s;

            s = new Style(typeof(TimetableSettings));
            s.Setters.Add(new Setter(TimetableSettings.CellSizeProperty, 25));
            // Each timetable cell spans 30 minutes. EndTime 1440 equals 24 × 60, so if the start
            // and end values count minutes, the 0 to 1440 range spans a full day, which at
            // 30-minute cells gives 48 cells.
            s.Setters.Add(new Setter(TimetableSettings.CellTimeProperty, TimeSpan.FromMinutes(30)));
            s.Setters.Add(new Setter(TimetableSettings.ColumnBandSizeProperty, 4));
            s.Setters.Add(new Setter(TimetableSettings.DayHeaderMinSizeProperty, 20));
            s.Setters.Add(new Setter(TimetableSettings.EnableCollisionsProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.EnableDayItemsProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.EnableSnappingProperty, false));
            s.Setters.Add(new Setter(TimetableSettings.EndTimeProperty, 1440));
            s.Setters.Add(new Setter(TimetableSettings.ExpandActiveItemOnProperty, (ItemAction)0));
            // Custom .NET pattern: hour on a 12-hour clock without a leading zero, a colon,
            // two-digit minutes, a space and the AM/PM designator. TwelveHourFormat and ShowAM are
            // both set true further down.
            s.Setters.Add(new Setter(TimetableSettings.GeneralFormatProperty, "h:mm tt"));
            s.Setters.Add(new Setter(TimetableSettings.GroupHoursProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.HeaderDateFormatProperty, "MMM dd, yyyy"));
            s.Setters.Add(new Setter(TimetableSettings.ItemOffsetProperty, 0));
            s.Setters.Add(new Setter(TimetableSettings.MainHeaderSizeProperty, 24));
            s.Setters.Add(new Setter(TimetableSettings.MaxAllDayItemsProperty, 4));
            s.Setters.Add(new Setter(TimetableSettings.MinColumnSizeProperty, 20));
            s.Setters.Add(new Setter(TimetableSettings.MinItemSizeProperty, 15));
            s.Setters.Add(new Setter(TimetableSettings.MinuteFormatProperty, (MinuteFormat)1));
            // Reuses the shared marker brushes for the now indicator, even though ShowCurrentTime
            // is false further down.
            s.Setters.Add(new Setter(TimetableSettings.NowBrushProperty, marker));
            s.Setters.Add(new Setter(TimetableSettings.NowFillBrushProperty, markerFill));
            s.Setters.Add(new Setter(TimetableSettings.OrientationProperty, (Orientation)1));
            s.Setters.Add(new Setter(TimetableSettings.RotateHeaderTextsProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.RotateTimelineTextsProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.ScrollStepProperty, 1));
            s.Setters.Add(new Setter(TimetableSettings.SecondTimelineOffsetProperty, 1));
            s.Setters.Add(new Setter(TimetableSettings.SelectWholeDayOnHeaderClickProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.ShowAMProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.ShowCurrentTimeProperty, false));
            s.Setters.Add(new Setter(TimetableSettings.ShowDayHeaderProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.ShowItemSpansProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.ShowMinutesInHourHeadersProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.ShowNavigationButtonsProperty, false));
            s.Setters.Add(new Setter(TimetableSettings.ShowPaddingProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.ShowWorkTimeProperty, true));
            s.Setters.Add(new Setter(TimetableSettings.SnapUnitProperty, (TimeUnit)0));
            s.Setters.Add(new Setter(TimetableSettings.SnapUnitCountProperty, 1));
            s.Setters.Add(new Setter(TimetableSettings.StartTimeProperty, 0));
            s.Setters.Add(new Setter(TimetableSettings.SubHeaderSizeProperty, 24));
            s.Setters.Add(new Setter(TimetableSettings.TimelineSizeProperty, 45));
            s.Setters.Add(new Setter(TimetableSettings.TwelveHourFormatProperty, true));
            // Work hours run from 8 to 17, nine hours; at 30-minute cells that is 18 cells, which
            // get the work-time cell style built below.
            s.Setters.Add(new Setter(TimetableSettings.WorkTimeEndHourProperty, 17));
            s.Setters.Add(new Setter(TimetableSettings.WorkTimeStartHourProperty, 8));
            s.Seal();
            evvoDorTheme.timetable = s;


            // timetable style
            s = new Style(typeof(CalendarStyle));
            // Timetable body with the opaque light blue background also used by the month body.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.Black));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 128, 128, 128))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateSolidBrush(
                Color.FromRgb(184, 213, 250))));
            s.Seal();
            evvoDorTheme.timetableStyle = s;


            // timetable header style
            s = new Style(typeof(CalendarStyle));
            // Timetable main header, identical to the month header block, with separate Background
            // and FillBrush gradients.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)12));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Bold));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.FillBrushProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Seal();
            evvoDorTheme.timetableHeaderStyle = s;

            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            // Timetable sub-header: no border width, a bottom ContentMargin of 2 and a horizontal
            // grey gradient, 94,98,107 at both edges and 124,130,140 at the centre.
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0, 0, 0, 2)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0, 0.5), new Point(1, 0.5),
                Color.FromArgb(255, 94, 98, 107), 0d,
                Color.FromArgb(255, 124, 130, 140), 0.5,
                Color.FromArgb(255, 94, 98, 107), 1d)));
            s.Seal();
            evvoDorTheme.timetableSubHeaderStyle = s;

            s = new Style(typeof(CalendarStyle));
            // Time-ruler style: bold 11-point white text with a ContentMargin of 2 on every side,
            // on the horizontal two-tone gradient. It sets a white LineBrush and no FillBrush.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Bold));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(2)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0, 0.5), new Point(1, 0.5),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.LineBrushProperty, new SolidColorBrush(Colors.White)));
            s.Seal();
            evvoDorTheme.timetableTimelineStyle = s;


            // timetable work time cell style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            // The negative bottom margin pulls the following cell up by one unit. With a one-unit
            // border all round, one cell's bottom border overlaps the next cell's top border, so
            // the lines between rows are one unit wide instead of two. The ordinary cell style
            // uses the same margin.
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 0, -1)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 120, 124, 142))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, new SolidColorBrush(
                Color.FromArgb(18, 0, 0, 0))));
            s.Seal();
            evvoDorTheme.timetableWorkTimeCellStyle = s;


            // timetable cell style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.Black)));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Left));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 0, -1)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 120, 124, 142))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, new SolidColorBrush(
                Color.FromArgb(0, 0, 0, 0))));
            s.Seal();
            evvoDorTheme.timetableCellStyle = s;


            // timetable selected elements style
            s = new Style(typeof(CalendarStyle));
            // Timetable selection overlay, with the same translucent black-to-grey gradient as the
            // other views.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.Black));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 89, 95, 103))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(48, 0, 0, 0), 0d,
                Color.FromArgb(48, 50, 50, 50), 1d)));
            s.Seal();
            evvoDorTheme.timetableSelectedElementsStyle = s;

            s = new Style(typeof(ResourceViewSettings));
            // Resource view: cells 50 wide, lanes 26, row headers 80 and rows 100. Snapping and
            // expandable rows are on, Timelines is 2 and padding is off.
            s.Setters.Add(new Setter(ResourceViewSettings.CellSizeProperty, 50));
            s.Setters.Add(new Setter(ResourceViewSettings.EnableSnappingProperty, true));
            s.Setters.Add(new Setter(ResourceViewSettings.ExpandableRowsProperty, true));
            s.Setters.Add(new Setter(ResourceViewSettings.ExpandActiveItemOnProperty, (ItemAction)0));
            s.Setters.Add(new Setter(ResourceViewSettings.GroupRowHeaderProperty, true));
            s.Setters.Add(new Setter(ResourceViewSettings.LaneSizeProperty, 26));
            s.Setters.Add(new Setter(ResourceViewSettings.MinItemSizeProperty, 15));
            s.Setters.Add(new Setter(ResourceViewSettings.RowHeaderSizeProperty, 80));
            s.Setters.Add(new Setter(ResourceViewSettings.ShowPaddingProperty, false));
            s.Setters.Add(new Setter(ResourceViewSettings.SnapUnitCountProperty, 1));
            s.Setters.Add(new Setter(ResourceViewSettings.SnapUnitProperty, (TimeUnit)0));
            s.Setters.Add(new Setter(ResourceViewSettings.TimelinesProperty, 2));
            s.Setters.Add(new Setter(ResourceViewSettings.ViewStyleProperty, (ResourceViewStyle)1));
            s.Setters.Add(new Setter(ResourceViewSettings.RowSizeProperty, 100));
            s.Seal();
            evvoDorTheme.resourceView = s;


            // resourceView style
            s = new Style(typeof(CalendarStyle));
            // Resource-view body, the same opaque light blue as the month and timetable bodies.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.Black));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 128, 128, 128))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateSolidBrush(
                Color.FromRgb(184, 213, 250))));
            s.Seal();
            evvoDorTheme.resourceViewCalendarStyle = s;


            // resourceView header style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            // Here Background runs horizontally while FillBrush, built from the same four stops,
            // runs vertically, so the two brushes look different even though they share colours.
            // LineBrush uses the same navy as the border.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0, 0.5), new Point(1, 0.5),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.FillBrushProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.LineBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Seal();
            evvoDorTheme.resourceViewHeaderStyle = s;


            // resourceView cell style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.Black)));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Left));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            // Border only on the left and bottom. Because every cell draws just these two edges,
            // adjacent cells share one vertical line and stacked cells share one horizontal line,
            // avoiding doubled lines.
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1, 0, 0, 1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 120, 124, 142))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateSolidBrush(
                Color.FromRgb(184, 213, 250))));
            s.Seal();
            evvoDorTheme.resourceViewCellStyle = s;


            // resourceView weekend style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.Black)));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Left));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1, 0, 0, 1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 120, 124, 142))));
            // Weekend cells keep the layout of ordinary resource cells but replace the flat light
            // blue with a horizontal grey gradient, 202,202,204 at both edges and 220 grey at the
            // centre.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0, 0.5), new Point(1, 0.5),
                Color.FromArgb(255, 202, 202, 204), 0d,
                Color.FromArgb(255, 220, 220, 220), 0.5,
                Color.FromArgb(255, 202, 202, 204), 1d)));
            s.Seal();
            evvoDorTheme.resourceViewWeekendStyle = s;


            // resourceView selected element style
            s = new Style(typeof(CalendarStyle));
            // Resource-view selection overlay, using the same translucent gradient as the other
            // views.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)8));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, Brushes.Black));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 89, 95, 103))));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(48, 0, 0, 0), 0d,
                Color.FromArgb(48, 50, 50, 50), 1d)));
            s.Seal();
            evvoDorTheme.resourceViewSelectedElementsStyle = s;

            s = new Style(typeof(TimelineSettings));
            // Top of three ruler tiers: the four-digit year, 24 units high. Both now brushes are
            // plain orange here, so the current-time fill is opaque rather than the translucent
            // markerFill.
            s.Setters.Add(new Setter(TimelineSettings.FormatProperty, "yyyy"));
            s.Setters.Add(new Setter(TimelineSettings.NowBrushProperty, Brushes.Orange));
            s.Setters.Add(new Setter(TimelineSettings.NowFillBrushProperty, Brushes.Orange));
            s.Setters.Add(new Setter(TimelineSettings.ShowCurrentTimeProperty, true));
            s.Setters.Add(new Setter(TimelineSettings.SizeProperty, 24));
            s.Setters.Add(new Setter(TimelineSettings.UnitProperty, (TimeUnit)6));
            s.Setters.Add(new Setter(TimelineSettings.UnitCountProperty, 1));
            s.Seal();
            evvoDorTheme.resourceViewTopTimelineSettings = s;

            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Bold));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            // Ruler cells are bold, left-aligned, with a ContentMargin of 3, and use a bottom
            // margin of -1 so the tier's bottom border overlaps the top border of the tier below
            // it.
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 0, -1)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(3)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Left));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.LineBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Seal();
            evvoDorTheme.resourceViewTopTimelineSettingsStyle = s;

            s = new Style(typeof(TimelineSettings));
            // Middle ruler tier: full month name, 24 units high, with the same orange current-time
            // brushes.
            s.Setters.Add(new Setter(TimelineSettings.FormatProperty, "MMMM"));
            s.Setters.Add(new Setter(TimelineSettings.NowBrushProperty, Brushes.Orange));
            s.Setters.Add(new Setter(TimelineSettings.NowFillBrushProperty, Brushes.Orange));
            s.Setters.Add(new Setter(TimelineSettings.ShowCurrentTimeProperty, true));
            s.Setters.Add(new Setter(TimelineSettings.SizeProperty, 24));
            s.Setters.Add(new Setter(TimelineSettings.UnitProperty, (TimeUnit)5));
            s.Setters.Add(new Setter(TimelineSettings.UnitCountProperty, 1));
            s.Seal();
            evvoDorTheme.resourceViewMiddleTimelineSettings = s;

            s = new Style(typeof(CalendarStyle));
            // Middle ruler style, identical to the top one including the -1 bottom margin.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Bold));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0, 0, 0, -1)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(3)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Left));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.LineBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Seal();
            evvoDorTheme.resourceViewMiddleTimelineSettingsStyle = s;

            s = new Style(typeof(TimelineSettings));
            // Bottom tier: in .NET this custom pattern gives the day of the month without a
            // leading zero, a space and the abbreviated day name.
            s.Setters.Add(new Setter(TimelineSettings.FormatProperty, "d ddd"));
            s.Setters.Add(new Setter(TimelineSettings.NowBrushProperty, Brushes.Orange));
            s.Setters.Add(new Setter(TimelineSettings.NowFillBrushProperty, Brushes.Orange));
            s.Setters.Add(new Setter(TimelineSettings.ShowCurrentTimeProperty, true));
            s.Setters.Add(new Setter(TimelineSettings.SizeProperty, 24));
            s.Setters.Add(new Setter(TimelineSettings.UnitProperty, (TimeUnit)3));
            s.Setters.Add(new Setter(TimelineSettings.UnitCountProperty, 1));
            s.Seal();
            evvoDorTheme.resourceViewBottomTimelineSettings = s;

            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Bold));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            // The bottom ruler style differs from the two above only in its margin, 0 instead of a
            // -1 bottom margin; everything else is the same.
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(3)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Left));
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 176, 182, 189), 0d,
                Color.FromArgb(255, 82, 92, 107), 0.49,
                Color.FromArgb(255, 46, 58, 78), 0.51,
                Color.FromArgb(255, 87, 87, 87), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.LineBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 44, 63))));
            s.Seal();
            evvoDorTheme.resourceViewBottomTimelineSettingsStyle = s;

            s = new Style(typeof(ItemSettings));
			// Item settings: items 18 units tall with a 20-unit header, padding of 2 on left,
			// right and bottom, and 5-unit bands for moving and resizing. Continuation arrows and
			// recurrence, exception and reminder icons are shown.
			s.Setters.Add(new Setter(ItemSettings.CapIncompleteSegmentsProperty, false));
			s.Setters.Add(new Setter(ItemSettings.HeaderSizeProperty, 20));
			s.Setters.Add(new Setter(ItemSettings.ItemsVisibleProperty, true));
			s.Setters.Add(new Setter(ItemSettings.MoveBandSizeProperty, 5));
			s.Setters.Add(new Setter(ItemSettings.PaddingProperty, new Thickness(2, 0, 2, 2)));
			s.Setters.Add(new Setter(ItemSettings.ResizeBandSizeProperty, 5));
			s.Setters.Add(new Setter(ItemSettings.ShowContinuationArrowsProperty, true));
			s.Setters.Add(new Setter(ItemSettings.ShowItemEffectProperty, false));
			s.Setters.Add(new Setter(ItemSettings.ShowRecurrenceExceptionIconsProperty, true));
			s.Setters.Add(new Setter(ItemSettings.ShowRecurrenceIconsProperty, true));
			s.Setters.Add(new Setter(ItemSettings.ShowReminderIconsProperty, true));
			s.Setters.Add(new Setter(ItemSettings.SizeProperty, 18));
			s.Setters.Add(new Setter(ItemSettings.UseExtendedStylesProperty, true));
            s.Seal();
            evvoDorTheme.item = s;


            // item style
            s = new Style(typeof(CalendarStyle));
            // Normal item style. The three styles that follow, for the selected, pointed and
            // pointed-selected item states, use the same fonts, alignment, margins and border
            // thickness and differ only in colours.
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            // Navy 3,59,105 is set on BorderBrush and separately on each of the four side brushes,
            // five distinct objects. Recolouring an item needs all five setters changed, plus
            // lineColor below, which repeats the same RGB.
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 3, 59, 105))));
            s.Setters.Add(new Setter(CalendarStyle.LeftBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 3, 59, 105))));
            s.Setters.Add(new Setter(CalendarStyle.TopBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 3, 59, 105))));
            s.Setters.Add(new Setter(CalendarStyle.RightBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 3, 59, 105))));
            s.Setters.Add(new Setter(CalendarStyle.BottomBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 3, 59, 105))));
            // Vertical four-stop gradient at alpha 222, about 87 percent opacity: near-white at
            // the top, a dark blue change between 0.4 and 0.6, and a bright cyan at the bottom.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(222, 220, 227, 233), 0d,
                Color.FromArgb(222, 85, 118, 143), 0.4,
                Color.FromArgb(222, 1, 59, 99), 0.6,
                Color.FromArgb(222, 9, 182, 220), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.FillBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 17, 109, 143))));
            // lineColor is a Color struct; each FromArgb call in the next setter reads its R, G
            // and B at that moment, so reassigning it for the next item style does not touch the
            // brush already built here.
            Color lineColor = Color.FromArgb(255, 3, 59, 105);
            // Fades from the line colour at alpha 255 to the same colour at alpha 0, with 0 passed
            // as the angle argument, against 90 for markerFill.
            s.Setters.Add(new Setter(CalendarStyle.LineBrushProperty, CreateLinearGradientBrush(
                Color.FromArgb(255, lineColor.R, lineColor.G, lineColor.B),
                Color.FromArgb(0, lineColor.R, lineColor.G, lineColor.B),
                0)));
            // Effect and ForegroundEffect both receive the single frozen itemEffect created at the
            // top, shared by all four item states.
            s.Setters.Add(new Setter(CalendarStyle.EffectProperty, itemEffect));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundEffectProperty, itemEffect));
            s.Seal();
            evvoDorTheme.itemStyle = s;


            // selected item style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            // Selected items use green 14,116,0 for the border and all four side brushes;
            // lineColor is set to the same value below.
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 14, 116, 0))));
            s.Setters.Add(new Setter(CalendarStyle.LeftBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 14, 116, 0))));
            s.Setters.Add(new Setter(CalendarStyle.TopBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 14, 116, 0))));
            s.Setters.Add(new Setter(CalendarStyle.RightBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 14, 116, 0))));
            s.Setters.Add(new Setter(CalendarStyle.BottomBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 14, 116, 0))));
            // The same RGB stops as the selected-header gradients, but at full alpha 255 instead
            // of 222, so selected items are opaque.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 143, 196, 132), 0d,
                Color.FromArgb(255, 84, 181, 100), 0.4,
                Color.FromArgb(255, 14, 116, 0), 0.6,
                Color.FromArgb(255, 57, 213, 18), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.FillBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 21, 166, 7))));
            // The reassignment must come before this style's line brush is built; if it moved
            // after the setter, the selected item's line would fade from the previous style's navy
            // instead of this green.
            lineColor = Color.FromArgb(255, 14, 116, 0);
            s.Setters.Add(new Setter(CalendarStyle.LineBrushProperty, CreateLinearGradientBrush(
                Color.FromArgb(255, lineColor.R, lineColor.G, lineColor.B),
                Color.FromArgb(0, lineColor.R, lineColor.G, lineColor.B),
                0)));
            s.Setters.Add(new Setter(CalendarStyle.EffectProperty, itemEffect));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundEffectProperty, itemEffect));
            s.Seal();
            evvoDorTheme.itemSelectedItemStyle = s;


            // pointed item style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            // Pointed items use a lighter blue, 28,84,130, on the border, all four sides and
            // lineColor.
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 28, 84, 130))));
            s.Setters.Add(new Setter(CalendarStyle.LeftBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 28, 84, 130))));
            s.Setters.Add(new Setter(CalendarStyle.TopBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 28, 84, 130))));
            s.Setters.Add(new Setter(CalendarStyle.RightBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 28, 84, 130))));
            s.Setters.Add(new Setter(CalendarStyle.BottomBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 28, 84, 130))));
            // Alpha 223 with every stop lighter than the normal item's, so a pointed item reads as
            // a brightened version of the normal style.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(223, 245, 252, 255), 0d,
                Color.FromArgb(223, 110, 143, 168), 0.4,
                Color.FromArgb(223, 26, 84, 124), 0.6,
                Color.FromArgb(223, 34, 207, 245), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.FillBrushProperty, CreateSolidBrush(
                Color.FromArgb(255, 42, 134, 168))));
            // Reassigned before the line brush for the same reason as in the selected style: the
            // setter reads whatever lineColor holds at that point.
            lineColor = Color.FromArgb(255, 28, 84, 130);
            s.Setters.Add(new Setter(CalendarStyle.LineBrushProperty, CreateLinearGradientBrush(
                Color.FromArgb(255, lineColor.R, lineColor.G, lineColor.B),
                Color.FromArgb(0, lineColor.R, lineColor.G, lineColor.B),
                0)));
            s.Setters.Add(new Setter(CalendarStyle.EffectProperty, itemEffect));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundEffectProperty, itemEffect));
            s.Seal();
            evvoDorTheme.itemPointedItemStyle = s;


            // pointed selected item style
            s = new Style(typeof(CalendarStyle));
            s.Setters.Add(new Setter(CalendarStyle.FontFamilyProperty, new FontFamily("Arial")));
            s.Setters.Add(new Setter(CalendarStyle.FontSizeProperty, (double)11));
            s.Setters.Add(new Setter(CalendarStyle.FontStretchProperty, FontStretches.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontStyleProperty, FontStyles.Normal));
            s.Setters.Add(new Setter(CalendarStyle.FontWeightProperty, FontWeights.Normal));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundProperty, new SolidColorBrush(Colors.White)));
            s.Setters.Add(new Setter(CalendarStyle.TextAlignmentProperty, TextAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.VerticalAlignmentProperty, VerticalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            s.Setters.Add(new Setter(CalendarStyle.MarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.ContentMarginProperty, new Thickness(0)));
            s.Setters.Add(new Setter(CalendarStyle.BorderThicknessProperty, new Thickness(1)));
            // Pointed selected items use a brighter green, 39,141,25, on the border, all four
            // sides and lineColor.
            s.Setters.Add(new Setter(CalendarStyle.BorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 141, 25))));
            s.Setters.Add(new Setter(CalendarStyle.LeftBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 141, 25))));
            s.Setters.Add(new Setter(CalendarStyle.TopBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 141, 25))));
            s.Setters.Add(new Setter(CalendarStyle.RightBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 141, 25))));
            s.Setters.Add(new Setter(CalendarStyle.BottomBorderBrushProperty, new SolidColorBrush(
                Color.FromArgb(255, 39, 141, 25))));
            // Full-opacity greens, each stop lighter than in the selected style, the same relation
            // that the pointed blue has to the normal blue.
            s.Setters.Add(new Setter(CalendarStyle.BackgroundProperty, CreateUnevenGradient(
                new Point(0.5, 0), new Point(0.5, 1),
                Color.FromArgb(255, 168, 221, 157), 0d,
                Color.FromArgb(255, 109, 206, 125), 0.4,
                Color.FromArgb(255, 39, 141, 25), 0.6,
                Color.FromArgb(255, 82, 238, 43), 1d)));
            s.Setters.Add(new Setter(CalendarStyle.FillBrushProperty, CreateSolidBrush(
                Color.FromArgb(255, 46, 191, 32))));
            lineColor = Color.FromArgb(255, 39, 141, 25);
            s.Setters.Add(new Setter(CalendarStyle.LineBrushProperty, CreateLinearGradientBrush(
                Color.FromArgb(255, lineColor.R, lineColor.G, lineColor.B),
                Color.FromArgb(0, lineColor.R, lineColor.G, lineColor.B),
                0)));
            s.Setters.Add(new Setter(CalendarStyle.EffectProperty, itemEffect));
            s.Setters.Add(new Setter(CalendarStyle.ForegroundEffectProperty, itemEffect));
            s.Seal();
            // Last slot filled; after this assignment every style field that this method sets on
            // evvoDorTheme holds a sealed Style.
            evvoDorTheme.itemPointedSelectedItemStyle = s;
        }
		#endregion
	}
}

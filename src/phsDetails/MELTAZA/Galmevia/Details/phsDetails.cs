/*
 * Supplies an about-box plugin that reports its name, version and license details in translated
 * text. PerformAction loads the translation file from the plugin's own module directory once and
 * caches it in _oTransApp, then answers splash-screen title requests. ProvidedUserControl builds a
 * new DetailsControl with the name, version, license text, manufacturer and article number. Every
 * translated string reads _oTransApp, which only PerformAction creates, so ToString and
 * ProvidedUserControl pass null to GetTranslation until PerformAction has run. Dispose releases
 * the control built most recently.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.Galmevia.Details
{
  using ZalmeZa = MELTAZA.ELNOREN.Data.ZalmeZa; // not the namespace MELTAZA.Galmevia.ZalmeZa
  public class  phsDetails: AboutPluginBase, IAboutPlugin, IDisposable
  {
    private const string myName = "MyolinoSoft";
    private bool disposed = false;
    /// <summary>
    /// Holds the control from the last ProvidedUserControl call, so that Dispose can release it.
    /// </summary>
    private DetailsControl detailsControl;
    /// <summary>
    /// Cached translation source, created on the first PerformAction call and reused after that.
    /// </summary>
    private ZalmeZa _oTransApp;

    //#########################################################################
    //
    // Constructors
    //
    ////////////////////////////////////////////////////////////

    public phsDetails()
      : base()
    {
    }

    //End CTor
    //#########################################################################
    public override string ToString()
    {
      return AppNameAndVersion();
    } //End ToString

    //#########################################################################
    //
    // Public members
    //
    //#########################################################################

    /// <summary>
    /// Returns the identifier of this plugin
    /// </summary>
    public string Identifier
    {
      get
      {
        return "216644D0-D431-4220-8571-1D594611F061";
      }
    } //Identifier

    /// <summary>
    /// Returns the name of this plugin
    /// </summary>
    public String Name
    {
      get { return myName; }
    }

    public void PerformAction(IAboutPluginContext context)
    {
      base.PerformAction(context);

      base.LoadPkdFile(myName);

      // The translation file is opened only once, on the first call; later calls keep the language
      // chosen then.
      if (_oTransApp == null)
      {
        string strLang = "Deutsch"; // Standard

        // When the inherited ZalmeZa member is set, its CurrentLanguage replaces the default
        // "Deutsch".
        if (ZalmeZa != null)
        {
          // Sprache aus der Übersetzungsklasse des Hauptprogramms übernehmen
          strLang = ZalmeZa.CurrentLanguage;
        }

        // Pfad der Übersetzungsdatei
        // Der komplette Dateiname des Moduls
        Type typeFile = this.GetType();
        string strFilename = typeFile.Module.FullyQualifiedName;
        // Position des Modulnamens im Pfad ermitteln
        int nIndex = strFilename.IndexOf(typeFile.Module.Name);
        // Kompletten Dateinamen der Übersetzungsdatei im Modulverzeichnis erstellen
        strFilename = strFilename.Substring(0, nIndex - 1)
                      + "\\" + "PediatricHandSystemText.dat";

        _oTransApp = new ZalmeZa(strFilename, strLang, true);
      }

      GetTranslationEx(_oTransApp, 190, "[App Name]");

      // An image request returns without setting AnyObject; only a title request fills it.
      if (context.AnyText == "GetSplashScreenImage")
      {
        return;
      }
      else if (context.AnyText == "GetSplashScreenTitle")
      {
        context.AnyObject = AppNameAndVersion();
      }
    }

    string AppNameAndVersion()
    {
      string strTranslation = GetTranslationEx(_oTransApp, 190, "Pediatric Child System (PHS)");
      // The version part always comes out as 1.0 after the translated name, with code 190 and the
      // default text.
      return string.Format("{0} {1:1}.{2}", strTranslation, 1, 0);
    }

    public UserControl ProvidedUserControl
    {
      get
      {
        int nProdukt = Tools.PHS_ProductID;
        string strLicense = "";
        string strVersion = GetAppVersion;
        string strRtf;
        try
        {
          strRtf = GetLicenseInfo(strVersion, nProdukt);
          // Removes the RTF paragraph markers so the license text can go into the plain Text
          // property.
          strLicense = strRtf.Replace("\\par", "");
        }
        catch (Exception)
        {
          // Any failure while reading the license info leaves strLicense empty, and the control is
          // still built.
          ;
        }


        // A new control is created on each get; the field keeps only this latest instance.
        detailsControl = new DetailsControl();
        detailsControl.RtfBox.Text = GetTranslationEx(_oTransApp,191,"[Name]") +": " //############# 191 [Name]
                                     + AppNameAndVersion() + "\r\n"
                                     + strLicense
                                     + GetTranslationEx(_oTransApp,195,"[Manufacturer]") +": \r\n" //############# 195 [Manufacturer]
                                     + "    EvvoDor HealthCare Products GmbH" + "\r\n"
                                     + "    Musterstrasse 1" + "\r\n"
                                     + "    1010 Musterstadt" + "\r\n"
                                     + "    Austria" + "\r\n"
                                     + GetTranslationEx(_oTransApp,196,"[Art. No.]") +": "+ Tools.PHS_ArticleNumber // ############# 196 [Art.No.]
                                     + "\r\n"
                                     + GetTranslationEx(_oTransApp,197,"[Made In Austria]"); //#############197 [Made In Austria]
        return detailsControl;
      }
    }

    /// <summary>
    /// Active oTransApp wird benutzt
    /// </summary>
    public string GetTranslationEx(ZalmeZa oTransApp, int nCode, string strDefault)
    {
      return GetTranslation(oTransApp, nCode, strDefault);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
      // The disposed flag makes repeated Dispose calls do nothing after the first.
      if (!this.disposed)
      {
        if (disposing)
        {
          if (this.detailsControl != null)
          {
            this.detailsControl.Dispose();
            this.detailsControl = null;
          }
        }
        disposed = true;
      }
    }
  }
}

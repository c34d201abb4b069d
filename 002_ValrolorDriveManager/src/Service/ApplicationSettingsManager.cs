namespace Valrolor.DriveManager.Service
{
  using System;
  using System.Configuration;
  using System.Globalization;
  using System.IO;

  /// <summary>
  /// Class allows handling the user config settings. Changing language settings in this property editor
  /// </summary>
  public class ApplicationSettingsManager
  {
    private Configuration userConfig;

    private ConfigurationSectionGroup userGrpApp;

    private ClientSettingsSection UserSettings;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationSettingsManager" /> class.
    /// </summary>
    public ApplicationSettingsManager()
    {
      string full_file_name = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName);
      full_file_name = full_file_name.Replace("vshost.", string.Empty);
      userConfig = ConfigurationManager.OpenExeConfiguration(full_file_name);
      userGrpApp = userConfig.GetSectionGroup("userSettings");
      UserSettings = (ClientSettingsSection)userGrpApp.Sections["Valrolor.DriveManager.Properties.Settings"];

      UserSettings.Settings.Get("ApplicationCulture");
    }

    /// <summary>
    /// Set the deafult language setting to Italian.
    /// </summary>
    /// <returns></returns>
    public System.Globalization.CultureInfo SetItalianLanguage()
    {
      try
      {
        if (Properties.Settings.Default.ApplicationCulture.ToString() != "it-IT")
        {
          Properties.Settings.Default.ApplicationCulture = new CultureInfo("it-IT");
        }

        Properties.Settings.Default.Save();

        return new CultureInfo("it-IT");
      }
      catch (Exception)
      {
        return new CultureInfo("en");
      }
    }

    /// <summary>
    /// Set the deafult language setting to English.
    /// </summary>
    /// <returns></returns>
    public System.Globalization.CultureInfo SetEnglishLanguage()
    {
      try
      {
        if (Properties.Settings.Default.ApplicationCulture.ToString() != "en")
        {
          Properties.Settings.Default.ApplicationCulture = new CultureInfo("en");
        }

        Properties.Settings.Default.Save();
        return new CultureInfo("en");
      }
      catch (Exception)
      {
        return new CultureInfo("it-IT");
      }
    }

    /// <summary>
    /// Get the current language.
    /// </summary>
    /// <returns></returns>
    public string GetLanguage()
    {
      return Properties.Settings.Default.ApplicationCulture.ToString();
    }
  }
}

/// <summary>
/// The game's languages, as the values of Languages.SelectedLanguage.
/// </summary>
public enum LanguageSelect {
	English = 0,
	Chinese = 1
}

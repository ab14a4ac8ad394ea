using System.Collections.Generic;
using System.IO;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ZalmeZa
{
    /// <summary>Opens a legacy editor's text database (103 ZalmeZa); null when the file is missing.</summary>
    public static class TextDatabase
    {
        public static IZalmeZa Open(string path, string language, bool xml)
        {
            return File.Exists(path) ? new MELTAZA.ELNOREN.Data.ZalmeZa(path, language, xml) : null;
        }
    }
}

namespace MELTAZA.Galmevia.ZalmeZa
{
    /// <summary>The texts a legacy translator handed out, by id and language, so a text is looked up once.</summary>
    public class TranslationCache
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public bool TryGet(string language, long id, out string text)
        {
            return _texts.TryGetValue(language + "|" + id, out text);
        }

        public void Put(string language, long id, string text)
        {
            _texts[language + "|" + id] = text;
        }

        public void Clear()
        {
            _texts.Clear();
        }
    }
}

namespace MELTAZA.ELNOREN
{
    using MELTAZA.Galmevia.ZalmeZa;

    /// <summary>
    /// The texts of a legacy application over its editor's translator: a text missing in the
    /// database (or without a translator) comes back as the given default.
    /// </summary>
    public class Translation
    {
        private readonly IZalmeZa _translator;
        private readonly TranslationCache _cache = new TranslationCache();

        public Translation(IZalmeZa translator)
        {
            _translator = translator;
        }

        public string GetTranslation(int id, string defVal)
        {
            if (_translator == null) return defVal;
            string language = _translator.CurrentLanguage ?? "";
            string text;
            if (!_cache.TryGet(language, id, out text))
            {
                text = _translator.GetTranslation(id, null);
                _cache.Put(language, id, text);
            }
            return string.IsNullOrEmpty(text) ? defVal : text;
        }
    }
}

namespace MELTAZA.Galmevia.IEditor
{
    /// <summary>The activation of a legacy editor tab without naming the tab it comes from or goes to.</summary>
    public interface IActivatableEditor
    {
        bool IsActive { get; }
        void BecomeActive();
        void BecomeInactive();
    }
}

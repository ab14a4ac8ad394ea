using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace MELTAZA.ELNOREN.Printing.Extensions
{
    /// <summary>
    /// Loads a print template ("&lt;name&gt;.xaml") and the files that go with it. A file in the
    /// resources root (the site's PrintResourcesRoot) wins; otherwise the file beside the
    /// assembly, then the template built into the assembly.
    /// </summary>
    public class LoadPrintTemplates
    {
        public const string ResourcePrefix = "MELTAZA.ELNOREN.Printing.Templates.";

        private readonly string templateName;
        private readonly Assembly assembly;
        private readonly string resourcesRoot;

        public LoadPrintTemplates(string templateName, Assembly assembly, string resourcesRoot)
        {
            this.templateName = templateName;
            this.assembly = assembly;
            this.resourcesRoot = resourcesRoot;
        }

        /// <summary>A new copy of the template, with its names in its own name scope.</summary>
        public FrameworkElement NewTemplateObject
        {
            get
            {
                using (Stream stream = OpenFile(assembly, templateName + ".xaml"))
                {
                    if (stream == null)
                        throw new FileNotFoundException("Print template not found", templateName + ".xaml");
                    return (FrameworkElement)XamlReader.Load(stream);
                }
            }
        }

        public string LoadText(Assembly asm, string fileName, string defaultText)
        {
            using (Stream stream = OpenFile(asm, fileName))
            {
                if (stream == null)
                    return defaultText;
                using (StreamReader reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }

        /// <summary>The image, or null when there is none (the element is then hidden).</summary>
        public System.Drawing.Bitmap LoadImage(Assembly asm, string fileName)
        {
            using (Stream stream = OpenFile(asm, fileName))
            {
                if (stream == null)
                    return null;
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
                    return new System.Drawing.Bitmap(image);
            }
        }

        private Stream OpenFile(Assembly asm, string fileName)
        {
            foreach (string folder in new[] { resourcesRoot, Path.GetDirectoryName(asm.Location) })
            {
                if (!string.IsNullOrEmpty(folder) && File.Exists(Path.Combine(folder, fileName)))
                    return File.OpenRead(Path.Combine(folder, fileName));
            }
            return asm.GetManifestResourceStream(ResourcePrefix + fileName);
        }
    }
}

using System;
using System.Collections;
using System.IO;
using System.Web.UI;

namespace TextFromToFile
{
    // Reads text files of the site, found from the page's folder and the given sub folder ("" for none)
    public class TextFromFile
    {
        private Page page;
        private string folder;

        public TextFromFile(Page page, string folder)
        {
            this.page = page;
            this.folder = folder;
        }

        // Get the lines of the file, without the empty ones if skipEmptyLines is set
        public ArrayList GetTextFromFileAsArray(string fileName, bool skipEmptyLines)
        {
            ArrayList lines = new ArrayList();
            foreach (string line in File.ReadAllLines(page.Server.MapPath(Path.Combine(folder, fileName))))
            {
                if (!skipEmptyLines || line.Length > 0)
                {
                    lines.Add(line);
                }
            }
            return lines;
        }
    }
}

/*
 * Main stores each argument after the third as a named value. It then passes this instance, with
 * the command file and template bytes, to PdfCreator.CreatePdf. Finally it writes the result to
 * the third path and prints that path with the creator's PDFType.
 */
namespace Syvetix.EFP.Example
{
    #region References

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    #endregion

    /// <summary>
    /// Fills a template: Example commands.xml template.pdf out.pdf name=value...
    /// </summary>
    public class Program : IDataProvider
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object GetValue(string name)
        {
            return values.GetValueOrDefault(name);
        }

        public static void Main(string[] args)
        {
            var data = new Program();
            foreach (var pair in args.Skip(3).Select(a => a.Split('=', 2)))
            {
                // Splitting at the first '=' keeps later ones in the value, so a=b=c stores "b=c";
                // text such as 2026-12-10 becomes a DateTime.
                data.values[pair[0]] = DateTime.TryParseExact(pair[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                    ? date
                    : pair[1];
            }

            var creator = new PdfCreator();
            File.WriteAllBytes(args[2], creator.CreatePdf(File.ReadAllBytes(args[0]), File.ReadAllBytes(args[1]), data));
            Console.WriteLine($"{args[2]} {creator.PDFType}");
        }
    }
}

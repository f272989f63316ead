namespace Syvetix.EFP
{
    #region References

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    #endregion

    /// <summary>
    /// Runs XML commands as calls of this object's methods marked with <see cref="MethodAttribute"/>.
    /// </summary>
    public class XmlExecutor
    {
        /// <summary>
        /// Marks a method that an XML element may call.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method)]
        public class MethodAttribute : Attribute
        {
            public MethodAttribute(string description)
            {
                Description = description;
            }

            public string Description { get; }
        }

        /// <summary>
        /// Must be set before ProcessXml runs any command with an object parameter.
        /// </summary>
        protected IDataProvider dataProvider;

        private Dictionary<string, MethodInfo> methods;

        protected void FillMethodsDictionaries()
        {
            // Only public marked methods are found. ToDictionary throws if two marked methods
            // share a name, so overloads are not allowed.
            methods = GetType().GetMethods()
                .Where(m => m.IsDefined(typeof(MethodAttribute)))
                .ToDictionary(m => m.Name);
        }

        /// <summary>
        /// Calls the marked method named by each child element of the root, its attributes giving the arguments.
        /// </summary>
        protected void ProcessXml(byte[] xml)
        {
            // Only direct children of the root run, in document order, and the root's name is not
            // checked. A failing command stops the rest, but earlier commands stay applied.
            foreach (var element in XDocument.Load(new MemoryStream(xml)).Root.Elements())
            {
                var name = element.Name.LocalName;
                if (!methods.TryGetValue(name, out var method))
                {
                    throw new InvalidOperationException($"Unknown command '{name}'.");
                }

                var args = method.GetParameters().Select(p =>
                {
                    // Attributes are matched to parameters by exact name. A missing attribute
                    // throws even if the parameter has a default, and extra attributes are
                    // ignored.
                    var text = (string)element.Attribute(p.Name)
                        ?? throw new InvalidOperationException($"Command '{name}' has no '{p.Name}'.");
                    if (p.ParameterType.IsEnum)
                    {
                        // An unknown member name throws ArgumentException, and the match is
                        // case-sensitive.
                        return Enum.Parse(p.ParameterType, text);
                    }

                    // For an object parameter the attribute names a provider value, so the text
                    // itself is not passed.
                    return p.ParameterType == typeof(object)
                        ? dataProvider.GetValue(text)
                        : Convert.ChangeType(text, p.ParameterType, CultureInfo.InvariantCulture);
                }).ToArray();
                // Exceptions thrown inside the command arrive wrapped in
                // TargetInvocationException.
                method.Invoke(this, args);
            }
        }
    }
}

/*
 * An attribute that can be placed only on properties and holds one name string given to its
 * constructor.
 */
using System;

namespace Dalvofen.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class CsvExportAttribute : Attribute
    {
        public string Name { get; }

        public CsvExportAttribute(string name)
        {
            Name = name;
        }
    }
}

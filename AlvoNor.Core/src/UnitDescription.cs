/*
 * Holds a multi-culture header and an ordered list of multi-culture text items; both constructors
 * ensure Items is never null, using an empty list when none is given.
 */
using LorsaRa.Common.Collections;
using System.Collections.Generic;

namespace AlvoNor.Core
{
    public class UnitDescription
    {
        public UnitDescription()
        {
            Items = new List<IMultiCulture<string>>();
        }

        public UnitDescription(IMultiCulture<string> header, List<IMultiCulture<string>> items)
        {
            Header = header;
            Items = items ?? new List<IMultiCulture<string>>();
        }

        public IMultiCulture<string> Header 
        { 
            get; 
            set; 
        }

        public List<IMultiCulture<string>> Items
        {
            get;
        }
    }
}

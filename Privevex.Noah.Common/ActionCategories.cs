// The categories of actions (their data types) that the business API lists for its clients.
namespace Privevex.Noah.Common
{
    using System.Collections.Generic;

    /// <summary>A category of actions: a data type code.</summary>
    public class ActionCategory
    {
        public short Code { get; set; }
    }

    public class ActionCategories : List<ActionCategory>
    {
    }
}

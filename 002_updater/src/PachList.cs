/*
 * Model for an XML catalog of relative file paths with their expected hashes; the list starts out
 * empty.
 */
using System.Collections.Generic;

namespace updater
{
    public class Catalog
    {
        public Catalog() { }
        public List<PachList> Paches { get; set; } = new List<PachList>();
    }
    public class PachList
    {
        public PachList(){}

        public string Pach { get; set; }
        public string Hesh { get; set; }
    }
}

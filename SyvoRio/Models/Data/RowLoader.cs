/*
 * Settings for loading TRow rows: query text, select list, distinct flag, per-row mapping
 * callback.
 */
using System;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class RowLoader<TRow> where TRow : Row
    {
        public Action<WebReader, TRow> Selector;
        public string Select = "";
        public string Sql;
        public bool Distinct = false;
    }
}

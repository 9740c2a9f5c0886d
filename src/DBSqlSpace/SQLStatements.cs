/*
 * Builds SQL statement text by plain string concatenation and never touches a database. The public
 * helpers pass one string by ref. The header methods (createHdr, insertHdr, updateHdr, selectHdr)
 * overwrite it, so they must come first. The add methods then append comma-separated lists, and
 * the tail methods close the statement. The whole-statement methods (createString, insertStrings,
 * insertInts, insertIntsStr, updateStrings, selectString) run those steps in that order on a local
 * string. Each helper both updates the ref string and returns it. String values are wrapped in
 * single quotes with inner quotes doubled; names, types and integers are written as given.
 */
using System;
using System.Collections.Generic;

namespace DBSqlSpace
{
    /// <summary>
    /// A column name paired with its SQL type text; addCreateNames writes each pair as "name type".
    /// </summary>
    public class NameType
    {
        string name;
        string type;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        public NameType(string n, string t)
        {
            name = n;
            type = t;
        }
    }
    /// <summary>
    /// Value has no field of its own: it reads and writes the inherited Type slot. So new
    /// NameValue("a", "x").Value is "x", and setting Value also changes Type.
    /// </summary>
    public class NameValue : NameType
    {
        public NameValue(string n, string t)
            : base(n, t)
        {
        }
        public string Value
        {
            get { return Type; }
            set { Type = value; }
        }
    }
    public class sqlbuilder
    {
        public sqlbuilder()
        {

        }
        /// <summary>
        /// Doubles every single quote, so O'Brien becomes O''Brien inside a quoted literal. Null
        /// passes through, and the callers' string concatenation treats it as empty, giving ''.
        /// </summary>
        private static string escapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        public string addComma(ref string strDB)
        {
            strDB = strDB + ",";
            return strDB;
        }
        /// <summary>
        /// A comma is written only before the second and later names, so ["a","b"] appends "a,b".
        /// An empty array leaves strDB unchanged.
        /// </summary>
        public string addNames(ref string strDB, string[] Names)
        {
            for (int i = 0; i < Names.Length; i++)
            {
                if (i != 0)
                {
                    strDB = strDB + ",";
                }
                strDB = strDB + Names[i];
            }
            return strDB;
        }
        /// <summary>
        /// Example: table "t" with pairs (a,"1") and (b,"x'y") yields "update t set a = '1',b =
        /// 'x''y' ", including the trailing space.
        /// </summary>
        public string updateStrings(string table, List<NameValue> nv)
        {
            string sql = "";
            updateHdr(ref sql, table);
            addUpdateValueStrs(ref sql, nv);
            sql += " ";
            return sql;
        }
        /// <summary>
        /// Every value is quoted here, including the text "null". addValueStrs is different and
        /// leaves that text bare.
        /// </summary>
        public string addUpdateValueStrs(ref string sql, List<NameValue> nv)
        {
            for (int i = 0; i < nv.Count; i++)
            {
                if (i != 0)
                {
                    sql = sql + ",";
                }
                sql = sql + nv[i].Name;
                sql = sql + " = ";
                sql = sql + "'";
                sql = sql + escapeQuotes(nv[i].Value);
                sql = sql + "'";

            }
            return sql;
        }
        /// <summary>
        /// Assigns rather than appends, so any text already in sql is discarded.
        /// </summary>
        public string updateHdr(ref string sql, string table)
        {
            sql = "update ";
            sql = sql + table;
            sql = sql + " set ";
            return sql;
        }
        public string addCreateNames(ref string strDB, string[] Names)
        {
            for (int i = 0; i < Names.Length; i++)
            {
                if (i != 0)
                {
                    strDB = strDB + ",";
                }
                strDB = strDB + Names[i];
            }
            return strDB;
        }
        /// <summary>
        /// Each entry is written as name, a space, then type. Example: [(id,int),(n,text)] gives
        /// "id int,n text".
        /// </summary>
        public string addCreateNames(ref string strDB, List<NameType> nt)
        {
            for (int i = 0; i < nt.Count; i++)
            {
                if (i != 0)
                {
                    strDB = strDB + ",";
                }
                strDB = strDB + nt[i].Name;
                strDB = strDB + " ";
                strDB = strDB + nt[i].Type;
            }
            return strDB;
        }
        /// <summary>
        /// Integers go in unquoted, using default ToString formatting; -5 is written as -5.
        /// </summary>
        public string addValueInts(ref string insert, int[] Values)
        {
            for (int i = 0; i < Values.Length; i++)
            {
                if (i != 0)
                {
                    insert = insert + ",";
                }
                insert = insert + Values[i].ToString();
            }
            return insert;
        }
        public string addValueStrs(ref string insert, string[] strValues)
        {
            for (int i = 0; i < strValues.Length; i++)
            {
                // Only the exact lowercase text "null" is left unquoted, so it reaches SQL as
                // NULL. "NULL", an empty string or any other value is quoted and escaped. Example:
                // ["x","null"] gives 'x',null.
                bool bAddQuotes = strValues[i] != "null";
                if (i != 0)
                {
                    insert = insert + ",";
                }
                if (bAddQuotes)
                    insert = insert + "'";
                insert = insert + (bAddQuotes ? escapeQuotes(strValues[i]) : strValues[i]);
                if (bAddQuotes)
                    insert = insert + "'";
            }
            return insert;
        }
        /// <summary>
        /// Overwrites create, so this must be the first step of a create statement.
        /// </summary>
        public string createHdr(ref string create, string table)
        {
            create = "create table ";
            create = create + table;
            create = create + " (";
            return create;
        }
        public string createTail(ref string create)
        {
            create = create + ");";
            return create;
        }
        /// <summary>
        /// Only names are written, with no column types. Example: table "t" with ["a","b"] gives
        /// "create table t (a,b);".
        /// </summary>
        public string createString(string table, string[] Names, bool defaultInts)
        {
            string str = "";
            createHdr(ref str, table);
            addCreateNames(ref str, Names);
            createTail(ref str);
            return str;
        }
        /// <summary>
        /// Example: table "t" with [(id,int),(n,text)] gives "create table t (id int,n text);".
        /// </summary>
        public string createString(string table, List<NameType> nt)
        {
            string str = "";
            createHdr(ref str, table);
            addCreateNames(ref str, nt);
            createTail(ref str);
            return str;
        }
        /// <summary>
        /// No column list is emitted, so the values that follow must match the table's column order
        /// and count.
        /// </summary>
        public string insertHdr(ref string insert, string table)
        {
            insert = "insert into ";
            insert = insert + table;
            insert = insert + " values (";
            return insert;
        }
        public string insertTail(ref string insert)
        {
            insert = insert + " );";
            return insert;
        }
        /// <summary>
        /// Integers come first, then strings. The joining comma is added only when both groups are
        /// non-empty, so an empty group leaves no stray comma. Example: [1,2] and ["a"] give
        /// "insert into t values (1,2,'a' );".
        /// </summary>
        public string insertIntsStr(string table, int[] Values, string[] strValues)
        {
            string insert = "";

            this.insertHdr(ref insert, table);
            this.addValueInts(ref insert, Values);
            if (Values.Length != 0 && strValues.Length != 0)
                insert += ",";
            this.addValueStrs(ref insert, strValues);
            this.insertTail(ref insert);
            return insert;
        }
        public string insertStrings(string table, string[] Values)
        {
            string insert = "";

            this.insertHdr(ref insert, table);
            this.addValueStrs(ref insert, Values);
            this.insertTail(ref insert);

            return insert;
        }
        public string insertInts(string table, int[] Values)
        {
            string insert = "";
            this.insertHdr(ref insert, table);
            this.addValueInts(ref insert, Values);
            this.insertTail(ref insert);
            return insert;
        }
        public string selectHdr(ref string select)
        {
            select = "select ";
            return select;
        }
        /// <summary>
        /// Appends " from ", the table and " ;" after whatever names are already in select.
        /// </summary>
        public string selectFrom(ref string select, string table)
        {
            select = select + " from ";
            select = select + table;
            select = select + " ;";
            return select;
        }
        /// <summary>
        /// Example: table "t" with ["a","b"] gives "select a,b from t ;". An empty Names array
        /// gives "select  from t ;".
        /// </summary>
        public string selectString(string table, string[] Names)
        {
            string select = "";
            selectHdr(ref select);
            addNames(ref select, Names);
            selectFrom(ref select, table);
            return select;
        }
    }
}

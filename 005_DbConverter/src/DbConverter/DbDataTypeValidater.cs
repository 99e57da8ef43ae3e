/*
 * Cleans source values per column type and maps types to SQL Server Compact column types. A
 * Datatype instance acts as a factory: getDataType maps a .NET type name to a fresh subclass. That
 * subclass's Validate replaces empty, null or unparseable values with the column default, zero or
 * null and sets Changed, and its ToSQLDatatype gives the type text used in CREATE TABLE. Since
 * each lookup makes a new object, Changed belongs to one value's check. DBNull.Value prints as an
 * empty string, so the NullValue helpers treat database nulls like empty text.
 */
namespace DbConverter
{
    using System;
    using System.Text;
    using DbConverter.Databasetable;

    public class Datatype
    {
        /// <summary>
        /// Set by subclasses whenever they substitute a value. It is never cleared here, so one
        /// instance should check only one value.
        /// </summary>
        private bool m_Changed;
        private String m_CurrentDatatype = String.Empty;
        /// <summary>
        /// Datatype_DateTime turns values equal to this date into null.
        /// </summary>
        protected DateTime ACCESS_DEFAULT_DATE = new DateTime(1899, 12, 30);

        public Datatype()
        {
        }

        /// <summary>
        /// "Double" and "Single" both map to Datatype_Single (FLOAT), and "Int16", "Int32" and
        /// "Long" all map to Datatype_Long (BIGINT). Any other name yields null.
        /// </summary>
        public Datatype getDataType(String datatype)
        {
            Datatype type = null;
            // Records the last name asked for on this factory instance.
            m_CurrentDatatype = datatype;
            switch (datatype)
            {
                case "Boolean":
                    type = new Datatype_Boolean();
                    break;

                case "String":
                    type = new Datatype_String();
                    break;

                case "Double":
                case "Single":
                    type = new Datatype_Single();
                    break;

                case "DateTime":
                    type = new Datatype_DateTime();
                    break;

                case "Int16":
                case "Int32":
                case "Long":
                    type = new Datatype_Long();
                    break;

                case "Byte[]":
                    type = new Datatype_Image();
                    break;

                case "Decimal":
                    type = new Datatype_Decimal();
                    break;

            }

            return type;
        }

        public virtual Object Validate(Object value, IColumn column_metadata)
        {
            // The base fallback gives 0 whatever the input is.
            return 0;
        }

        public virtual String ToSQLDatatype(IColumn column)
        {
            return String.Empty;
        }

        public Boolean Changed
        {
            get { return m_Changed; }
            set { m_Changed = value; }
        }

        /// <summary>
        /// Wraps the value's text in single quotes as it is, e.g. 5 becomes "'5'".
        /// </summary>
        internal Object Quote(Object value) { return "'" + value + "'"; }
    }

    internal class Datatype_Boolean : Datatype
    {
        public Datatype_Boolean() : base() { }

        /// <summary>
        /// Text "yes" or "true" in any case becomes 1, and "no" or "false" becomes 0; an Access
        /// true prints as "True" and so gives 1. Other text that IsValidBoolean accepts passes
        /// through unchanged. Anything else is replaced by the default if that is a valid Boolean,
        /// or by 0, and Changed is set.
        /// </summary>
        public override Object Validate(Object value, IColumn column_metadata)
        {
            Object o = NullValue(value, column_metadata);

            if (o != null)
            {
                // These checks read the original value, not o. When NullValue has put in a default
                // for empty input, the text here is empty, so the default goes through the
                // IsValidBoolean branch.
                if (value.ToString().ToLower().Equals("yes") || value.ToString().ToLower().Equals("true"))
                {
                    o = 1;
                }
                else if (value.ToString().ToLower().Equals("no") || value.ToString().ToLower().Equals("false"))
                {
                    o = 0;
                }
                else if (IsValidBoolean(o) == false)
                {
                    if (IsValidBoolean(column_metadata.DefaultValue) == false)
                    {
                        o = 0;
                    }
                    else
                    {
                        o = column_metadata.DefaultValue;
                    }

                    Changed = true;
                }
            }
            return o;
        }

        /// <summary>
        /// Accepts the strings "0" and "1" and any text that Boolean.TryParse takes, such as "True"
        /// or "false". The string test does not match integers, so an integer 0 falls through to
        /// TryParse on "0".
        /// </summary>
        private Boolean IsValidBoolean(Object value)
        {
            Boolean result = false;

            if (value.Equals("0") || value.Equals("1"))
            { return true; }

            if (Boolean.TryParse(value.ToString(), out result) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For empty input: a non-nullable column gets its default, or 0 if it has none, and
        /// Changed is set; a nullable column gets null.
        /// </summary>
        private Object NullValue(Object value, IColumn column_metadata)
        {
            Object o = value;


            if (o.Equals(null) || o.ToString().Equals(String.Empty))
            {
                if (column_metadata.AllowDBNull == false)
                {
                    if (column_metadata.HasDefault == true)
                    {
                        o = column_metadata.DefaultValue;
                    }
                    else
                    {
                        o = 0;
                    }

                    Changed = true;
                }
                else
                {
                    o = null;
                }
            }

            return o;
        }

        public override String ToSQLDatatype(IColumn column)
        {
            return "BIT";
        }
    }

    internal class Datatype_String : Datatype
    {
        public Datatype_String()
            : base()
        { }

        /// <summary>
        /// The two-character text "" first becomes ''. After the null handling, apostrophes turn
        /// into spaces and the result is trimmed, so '' ends up empty and "it's " becomes "it s".
        /// </summary>
        public override Object Validate(Object value, IColumn column_metadata)
        {
            Object o = value;
            if (value.Equals("\"\""))
            {
                o = "''";
            }


            o = NullValue(o, column_metadata);
            Object ro = 0;

            if (o != null)
            {
                if (RemovedReservedCharacters(o, out ro))
                {
                    o = ro;
                }

                o = o.ToString().Trim();
            }

            return o;
        }

        /// <summary>
        /// outValue is meaningful only when this returns true; the caller reads it only in that
        /// case.
        /// </summary>
        private Boolean RemovedReservedCharacters(Object inValue, out Object outValue)
        {
            outValue = 0;
            String one = ("'").ToString();
            if (inValue.ToString().IndexOf(one) >= 0)
            {
                outValue = inValue.ToString().Replace("'", " ");
                Changed = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the other types, a default wins here even when the column allows null. A
        /// non-nullable column without a default gets 0, which Validate turns into the text "0".
        /// </summary>
        private Object NullValue(Object value, IColumn column_metadata)
        {
            Object o = value;

            if (o.Equals(null) || o.ToString().Equals(String.Empty))
            {
                if (column_metadata.HasDefault == true)
                {
                    o = column_metadata.DefaultValue;
                    Changed = true;
                }
                else if (column_metadata.AllowDBNull == false)
                {
                    o = 0;
                    Changed = true;
                }
                else
                {
                    o = null;
                }
            }

            return o;
        }

        /// <summary>
        /// A size above 32766 gives NTEXT, and columns named tid get 32 characters whatever their
        /// size. Otherwise the source size is kept, e.g. size 255 gives "NVARCHAR (255)".
        /// </summary>
        public override String ToSQLDatatype(IColumn column)
        {
            String columnstring = String.Empty;

            if (column.ColumnSize > 32766)
            {
                columnstring = "NTEXT";
            }
            else if (column.ColumnName.ToLower().Equals("tid"))
            {
                columnstring = "NVARCHAR (32)";
            }
            else if (column.ColumnName.ToLower().Equals("comment"))
            {
                //This if-statment is because Compact SQL server max row size is 8060 byte.
                columnstring = "NVARCHAR (4000)";
            }
            else
            {
                columnstring = "NVARCHAR (" + column.ColumnSize + ")";
            }

            return columnstring;
        }
    }

    /// <summary>
    /// Follows the same null, parse and default pattern as the other numeric validators, with
    /// Int16.TryParse as the test and SMALLINT as the column type.
    /// </summary>
    internal class Datatype_Int16 : Datatype
    {
        public Datatype_Int16() : base() { }

        /// <summary>
        /// A parseable value is returned as the original object, not as the parsed number. With
        /// "abc" and no parseable default, the result is 0 and Changed is set.
        /// </summary>
        public override Object Validate(Object value, IColumn column_metadata)
        {
            Object o = NullValue(value, column_metadata);

            if (o != null)
            {
                if (IsValidInt16(o) == false)
                {
                    if (IsValidInt16(column_metadata.DefaultValue) == false)
                    {
                        o = 0;
                    }
                    else
                    {
                        o = column_metadata.DefaultValue;
                    }
                    Changed = true;
                }
            }
            return o;
        }

        private Boolean IsValidInt16(Object value)
        {
            Int16 result = 0;

            if (Int16.TryParse(value.ToString(), out result) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For empty input: a non-nullable column gets its default, or 0 if it has none, and
        /// Changed is set; a nullable column gets null.
        /// </summary>
        private Object NullValue(Object value, IColumn column_metadata)
        {
            Object o = value;


            if (o.Equals(null) || o.ToString().Equals(String.Empty))
            {
                if (column_metadata.AllowDBNull == false)
                {
                    if (column_metadata.HasDefault == true)
                    {
                        o = column_metadata.DefaultValue;
                    }
                    else
                    {
                        o = 0;
                    }

                    Changed = true;
                }
                else
                {
                    o = null;
                }
            }

            return o;
        }

        public override String ToSQLDatatype(IColumn column)
        {
            return "SMALLINT";
        }
    }

    /// <summary>
    /// Same pattern, with Int32.TryParse as the test and INT as the column type.
    /// </summary>
    internal class Datatype_Int32 : Datatype
    {
        public Datatype_Int32() : base() { }

        public override Object Validate(Object value, IColumn column_metadata)
        {
            Object o = NullValue(value, column_metadata);

            if (o != null)
            {
                if (IsValidInt32(o) == false)
                {
                    if (IsValidInt32(column_metadata.DefaultValue) == false)
                    {
                        o = 0;
                    }
                    else
                    {
                        o = column_metadata.DefaultValue;
                    }

                    Changed = true;
                }
            }
            return o;
        }

        private Boolean IsValidInt32(Object value)
        {
            Int32 result = 0;

            if (Int32.TryParse(value.ToString(), out result) == false)
            {
                return false;
            }

            return true;
        }

        private Object NullValue(Object value, IColumn column_metadata)
        {
            Object o = value;

            if (o.Equals(null) || o.ToString().Equals(String.Empty))
            {
                if (column_metadata.AllowDBNull == false)
                {
                    if (column_metadata.HasDefault == true)
                    {
                        o = column_metadata.DefaultValue;
                    }
                    else
                    {
                        o = 0;
                    }

                    Changed = true;
                }
                else
                {
                    o = null;
                }
            }

            return o;
        }

        public override String ToSQLDatatype(IColumn column)
        {
            return "INT";
        }
    }

    /// <summary>
    /// Serves both "Double" and "Single" through getDataType. It tests with Single.TryParse and
    /// declares FLOAT.
    /// </summary>
    internal class Datatype_Single : Datatype
    {
        public Datatype_Single() : base() { }

        public override Object Validate(Object value, IColumn column_metadata)
        {
            Object o = NullValue(value, column_metadata);

            if (o != null)
            {
                if (IsValidSingle(o) == false)
                {
                    if (IsValidSingle(column_metadata.DefaultValue) == false)
                    {
                        o = 0;
                    }
                    else
                    {
                        o = column_metadata.DefaultValue;
                    }

                    Changed = true;
                }
            }
            return o;
        }

        private Boolean IsValidSingle(Object value)
        {
            Single result = 0;

            // Parsing uses the current culture, so the decimal separator follows the machine
            // settings.
            if (Single.TryParse(value.ToString(), out result) == false)
            {
                return false;
            }

            return true;
        }

        private Object NullValue(Object value, IColumn column_metadata)
        {
            Object o = value;

            if (o.Equals(null) || o.ToString().Equals(String.Empty))
            {
                if (column_metadata.AllowDBNull == false)
                {
                    if (column_metadata.HasDefault == true)
                    {
                        o = column_metadata.DefaultValue;
                    }
                    else
                    {
                        o = 0;
                    }

                    Changed = true;
                }
                else
                {
                    o = null;
                }
            }

            return o;
        }

        public override String ToSQLDatatype(IColumn column)
        {
            return "FLOAT";
        }
    }

    /// <summary>
    /// Serves "Int16", "Int32" and "Long" through getDataType. It tests with long.TryParse and
    /// declares BIGINT, so every integer width fits.
    /// </summary>
    internal class Datatype_Long : Datatype
    {
        public Datatype_Long() : base() { }

        public override Object Validate(Object value, IColumn column_metadata)
        {
            Object o = NullValue(value, column_metadata);

            if (o != null)
            {
                if (IsValidLong(o) == false)
                {
                    if (IsValidLong(column_metadata.DefaultValue) == false)
                    {
                        o = 0;
                    }
                    else
                    {
                        o = column_metadata.DefaultValue;
                    }

                    Changed = true;
                }
            }
            return o;
        }

        private Boolean IsValidLong(Object value)
        {
            long result = 0;

            if (long.TryParse(value.ToString(), out result) == false)
            {
                return false;
            }

            return true;
        }

        private Object NullValue(Object value, IColumn column_metadata)
        {
            Object o = value;

            if (o.Equals(null) || o.ToString().Equals(String.Empty))
            {
                if (column_metadata.AllowDBNull == false)
                {
                    if (column_metadata.HasDefault == true)
                    {
                        o = column_metadata.DefaultValue;
                    }
                    else
                    {
                        o = 0;
                    }

                    Changed = true;
                }
                else
                {
                    o = null;
                }
            }

            return o;
        }

        public override String ToSQLDatatype(IColumn column)
        {
            return "BIGINT";
        }
    }

    /// <summary>
    /// Same pattern, with Double.TryParse as the test and REAL as the column type.
    /// </summary>
    internal class Datatype_Double : Datatype
    {
        public Datatype_Double() : base() { }

        public override Object Validate(Object value, IColumn column_metadata)
        {
            Object o = NullValue(value, column_metadata);

            if (o != null)
            {
                if (IsValidDouble(o) == false)
                {
                    if (IsValidDouble(column_metadata.DefaultValue) == false)
                    {
                        o = 0;
                    }
                    else
                    {
                        o = column_metadata.DefaultValue;
                    }
                    Changed = true;
                }
            }
            return o;
        }

        private Boolean IsValidDouble(Object value)
        {
            Double result = 0;

            if (Double.TryParse(value.ToString(), out result) == false)
            {
                return false;
            }

            return true;
        }

        private Object NullValue(Object value, IColumn column_metadata)
        {
            Object o = value;

            if (o.Equals(null) || o.ToString().Equals(String.Empty))
            {
                if (column_metadata.AllowDBNull == false)
                {
                    if (column_metadata.HasDefault == true)
                    {
                        o = column_metadata.DefaultValue;
                    }
                    else
                    {
                        o = 0;
                    }

                    Changed = true;
                }
                else
                {
                    o = null;
                }
            }

            return o;
        }

        public override String ToSQLDatatype(IColumn column)
        {
            return "REAL";
        }
    }

    /// <summary>
    /// Same pattern, with Decimal.TryParse as the test, and the column keeps the source precision
    /// and scale.
    /// </summary>
    internal class Datatype_Decimal : Datatype
    {
        public Datatype_Decimal() : base() { }

        public override Object Validate(Object value, IColumn column_metadata)
        {
            Object o = NullValue(value, column_metadata);

            if (o != null)
            {
                if (IsValidDecimal(o) == false)
                {
                    if (IsValidDecimal(column_metadata.DefaultValue) == false)
                    {
                        o = 0;
                    }
                    else
                    {
                        o = column_metadata.DefaultValue;
                    }

                    Changed = true;
                }
            }
            return o;
        }

        private Boolean IsValidDecimal(Object value)
        {
            Decimal result = 0;

            if (Decimal.TryParse(value.ToString(), out result) == false)
            {
                return false;
            }

            return true;
        }

        private Object NullValue(Object value, IColumn column_metadata)
        {
            Object o = value;

            if (o.Equals(null) || o.ToString().Equals(String.Empty))
            {
                if (column_metadata.AllowDBNull == false)
                {
                    if (column_metadata.HasDefault == true)
                    {
                        o = column_metadata.DefaultValue;
                    }
                    else
                    {
                        o = 0;
                    }

                    Changed = true;
                }
                else
                {
                    o = null;
                }
            }

            return o;
        }

        public override String ToSQLDatatype(IColumn column)
        {
            // Precision 18 and scale 2, for example, give "NUMERIC (18, 2)".
            return "NUMERIC (" + (column.Numeric_Precision) + ", " + column.Numeric_Scale + ")";
        }
    }

    internal class Datatype_DateTime : Datatype
    {
        public Datatype_DateTime() : base() { }

        /// <summary>
        /// A parseable value equal to the Access default date becomes null; other parseable values
        /// go through NullValue. Unparseable input, including DBNull with its empty text, takes a
        /// parseable default or null, and Changed is set. A resulting DateTime is then reshaped by
        /// MakeSQLDateTime.
        /// </summary>
        public override Object Validate(Object value, IColumn column_metadata)
        {
            Object o = value;

            if (IsValidDateTime(o))
            {
                if (Convert.ToDateTime(o).Equals(ACCESS_DEFAULT_DATE))
                {
                    o = null;
                }
                else
                {
                    o = NullValue(value, column_metadata);
                }
            }
            else
            {
                if (this.IsValidDateTime(column_metadata.DefaultValue) == false)
                {
                    o = null;
                }
                else
                {
                    o = column_metadata.DefaultValue;
                }

                Changed = true;
            }

            o = MakeSQLDateTime(o);

            return o;
        }

        /// <summary>
        /// Round-trips a DateTime through its current-culture text and parses it back with the same
        /// culture. Non-DateTime values, such as a default given as text, pass unchanged.
        /// </summary>
        private Object MakeSQLDateTime(Object val)
        {
            if (val is DateTime)
            {
                IFormatProvider culture;
                culture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name, true);
                return DateTime.Parse(val.ToString(), culture);
            }
            else
            {
                return val;
            }
        }

        /// <summary>
        /// Null counts as valid; any other value must parse with DateTime.TryParse.
        /// </summary>
        private Boolean IsValidDateTime(Object value)
        {
            if (value == null)
            {
                return true;
            }

            DateTime result = new DateTime();

            if (DateTime.TryParse(value.ToString(), out result) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the numeric types, a non-nullable column without a default gets null rather than
        /// 0.
        /// </summary>
        private Object NullValue(Object value, IColumn column_metadata)
        {
            Object o = value;

            if (o.Equals(null) || o.ToString().Equals(String.Empty))
            {
                if (column_metadata.AllowDBNull == false)
                {
                    if (column_metadata.HasDefault == true)
                    {
                        o = column_metadata.DefaultValue;
                    }
                    else
                    {
                        o = null;
                    }

                    Changed = true;
                }
                else
                {
                    o = null;
                }
            }

            return o;
        }

        public override String ToSQLDatatype(IColumn column)
        {
            return "DATETIME";
        }
    }

    /// <summary>
    /// Sends binary data as a "0x" hex string and declares IMAGE columns.
    /// </summary>
    internal class Datatype_Image : Datatype
    {
        public Datatype_Image() : base() { }

        public override Object Validate(Object value, IColumn column_metadata)
        {
            Object o = NullValue(value, column_metadata);

            if (o != null)
            {
                // Bytes 0x0A and 0xFF print as "0A-FF" through BitConverter, lose the dashes, and
                // become "0x0AFF".
                o = "0x" + ConvertBinaryToHex(ObjectToByteArray(o)); ;
            }

            return o;
        }

        private Object NullValue(Object value, IColumn column_metadata)
        {
            Object o = value;

            if (o.Equals(null) || o.ToString().Equals(String.Empty))
            {
                if (column_metadata.AllowDBNull == false)
                {
                    if (column_metadata.HasDefault == true)
                    {
                        o = column_metadata.DefaultValue;
                    }
                    else
                    {
                        // An empty byte array becomes just "0x" after Validate.
                        o = new Byte[0];
                    }

                    Changed = true;
                }
                else
                {
                    o = null;
                }
            }

            return o;
        }

        public override String ToSQLDatatype(IColumn column)
        {
            return "IMAGE";
        }

        public String ConvertBinaryToHex(Byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", string.Empty);
        }

        /// <summary>
        /// A byte array is returned as it is; any other value is encoded as the UTF-8 bytes of its
        /// text.
        /// </summary>
        public Byte[] ObjectToByteArray(Object obj)
        {
            if (obj == null) return null;

            Byte[] bytes = obj as Byte[];
            if (bytes != null)
            {
                return bytes;
            }

            return System.Text.Encoding.UTF8.GetBytes(obj.ToString());
        }

    }

    /// <summary>
    /// Only rewrites the two-character text "" to ''. Its column type text is a single space.
    /// </summary>
    internal class Datatype_Default : Datatype
    {
        public Datatype_Default() : base() { }

        public override object Validate(object value, IColumn column_metadata)
        {
            Object o = value;
            if (value.Equals("\"\""))
            {
                o = "''";
            }

            return o;
        }

        public override String ToSQLDatatype(IColumn column)
        {
            return " ";
        }
    }
}

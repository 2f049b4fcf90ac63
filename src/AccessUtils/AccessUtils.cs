/*
 * Builds empty ADO.NET DataTable schemas. Each method creates and returns a new table with named,
 * typed columns, so calls share no state. No table gets a primary key or constraints, so duplicate
 * rows are accepted. Column order follows the Add calls, and that order is what positional access
 * such as ItemArray sees.
 */
using System;
using System.Data;

namespace AccessUtils
{
    // The empty tables that the connectors fill; their columns follow the values that the connectors add to a row.
    public static class AccessUtils
    {
        /// <summary>
        /// FingerPrints, Faces and Palms are typed DataTable, so each user row can carry its own
        /// nested table instead of a flat value.
        /// </summary>
        public static DataTable GenerateUserInformationTable()
        {
            DataTable table = new DataTable("UserInformation");
            table.Columns.Add("EnrollNumber", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Password", typeof(string));
            // Privilege and RFIDCustomID are int columns, so assigning a value that cannot convert
            // to int makes the DataRow assignment throw.
            table.Columns.Add("Privilege", typeof(int));
            table.Columns.Add("HasAccess", typeof(bool));
            table.Columns.Add("CardNumber", typeof(string));
            table.Columns.Add("FingerPrints", typeof(DataTable));
            table.Columns.Add("Enabled", typeof(bool));
            table.Columns.Add("RFIDCustomID", typeof(int));
            table.Columns.Add("Faces", typeof(DataTable));
            table.Columns.Add("Palms", typeof(DataTable));
            return table;
        }

        public static DataTable GenerateFingerTable()
        {
            DataTable table = new DataTable("Finger");
            table.Columns.Add("FingerID", typeof(int));
            table.Columns.Add("Template", typeof(string));
            table.Columns.Add("Size", typeof(string));
            // TemplateBytes is a byte[] column, kept beside the string Template column.
            table.Columns.Add("TemplateBytes", typeof(byte[]));
            return table;
        }

        public static DataTable GenerateGeneralLogTable()
        {
            DataTable table = new DataTable("GeneralLog");
            table.Columns.Add("EnrollNumber", typeof(string));
            table.Columns.Add("Verified", typeof(int));
            table.Columns.Add("InOutState", typeof(int));
            table.Columns.Add("DoorIndex", typeof(int));
            // VerifyTime is the one DateTime column. EnrollNumber and CardNo are strings and the
            // rest are int.
            table.Columns.Add("VerifyTime", typeof(DateTime));
            table.Columns.Add("CardNo", typeof(string));
            table.Columns.Add("WorkCode", typeof(int));
            table.Columns.Add("EventType", typeof(int));
            return table;
        }

        /// <summary>
        /// Holds three string columns only, with no typed or numeric fields.
        /// </summary>
        public static DataTable GenerateFingerStrTable()
        {
            DataTable table = new DataTable("FingerStr");
            table.Columns.Add("Log", typeof(string));
            table.Columns.Add("Template", typeof(string));
            table.Columns.Add("Template2", typeof(string));
            return table;
        }
    }
}

/*
 * Turns an xlsx template into a fillable report. The constructor reads every cell and sorts each
 * into one of four kinds: single keys ("P_" values), report table markers ("#" values),
 * configuration cells (sheets whose name starts with '&') or constant texts. It then derives table
 * ranges, assigns texts to tables and fixes row positions. Callers fill values through SetKeyValue
 * and the rows returned by CreateRow, and read configuration sheets through GetConfiguration.
 * SaveAs then copies the template and writes keys, free texts, the created rows in creation order
 * and the configuration cells. The constructor steps share the dictionaries below and depend on
 * running in the order given.
 */
using System;
using System.Collections.Generic;
using Obdatra.EngineeringBase.Client.RuntimeInterfaces;
using System.Text;

namespace Obdatra.EngineeringBase.Client.Shared.ExcelReport
{
    public class ExcelReportManager
    {
         // Liste von Keys, die im Arbeitsblatt hinterlegt sind      
        private Dictionary<string, ExcelReportKey> m_KeyList = new Dictionary<string, ExcelReportKey>();

        //  Liste von Tabellen, die in den Template vorgesehen sind.
        private Dictionary<string, ExcelReportTable> m_TableList = new Dictionary<string, ExcelReportTable>();

        //  Eine Liste von Reporttabellen-Zeilen die es zu schreiben gilt
        private Dictionary<string, ExcelReportRow> m_RowList = new Dictionary<string, ExcelReportRow>();

        // Configuration definition for dynamic values
        private Dictionary<string, ExcelReportConfiguration> m_configurationsList = new Dictionary<string, ExcelReportConfiguration>();

        // Liste der Sheets
        private Dictionary<string, ExcelReportSheet> m_ExcelReportSheets = new Dictionary<string, ExcelReportSheet>();

        //  Carries the Table text (constant strings) in the ReportTable - have also to be written
        private List<ExcelReportTableText> m_TableText = new List<ExcelReportTableText>();

        //  Raw Excetemplate
        private List<ExcelStructure> m_ExcelContent = new List<ExcelStructure>();

        /// <summary>
        /// Rows handed out by CreateRow, kept in call order; SaveAs writes them in that same order.
        /// </summary>
        private List<ExcelReportRow> m_RowsToWrite = new List<ExcelReportRow>();

        /// <summary>
        /// Filled by ExcelReader with each sheet's declared default row height; sheets without one
        /// fall back to m_defaultRowHeight.
        /// </summary>
        private Dictionary<string, double> m_defaultRowHeights = new Dictionary<string, double>();

        private const double m_defaultRowHeight = 15.0;

        private ISystemDictionary m_systemTexts;

        private string m_templateFilename;

        /// <summary>
        /// The order matters: FindCurrentRow needs the sheets that AddReportTable registers during
        /// ReadData. CalculateRange runs on every table before FindReportTableFixTexts compares
        /// texts against the table bounds, and FixPositions runs last, once texts are assigned. A
        /// missing file raises from the ExcelReader constructor before any reading starts.
        /// </summary>
        public ExcelReportManager(string fileName, ISystemDictionary systemTexts)
        {
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("fileName");
            m_systemTexts = systemTexts;
            ExcelReader myExcelReader = new ExcelReader(fileName);

            m_templateFilename = fileName;

            ReadData(myExcelReader);
            FindCurrentRow();
            CalculateRangeOfTableLists();
            FindReportTableFixTexts();
            FixPositions();
            
            // Der effektive Auslesevorgang des Templates, sorgt für die Speicherung im m_ExcelContent Array
        }

        /// <summary>
        /// Each cell goes into one bucket, tested in this order. A value starting with '#' on a
        /// normal sheet is a table marker, such as "#1Name". A value starting with "P_" on a normal
        /// sheet is a single key, such as "P_Title". Any cell on a sheet whose name starts with
        /// '&amp;' is configuration, even one starting with '#'. Everything else, including the
        /// placeholder of empty cells, is a constant text.
        /// </summary>
        private void ReadData(ExcelReader myExcelReader)
        {
            myExcelReader.ReadExcelFile(ref m_ExcelContent, ref m_defaultRowHeights);

            char[] efsValue;
            char[] efsSheet;

            foreach (ExcelStructure efs in m_ExcelContent)
            {
                // 1. Handelt es sich um eine ReportTable?  (Zelle(1,1) = #)
                // 2. Handelt es sich um Single KeyValue?  (Z.B P_XXXX)
                // 4. Handelt es sich um System(Constant) Text 
                efsValue = efs.Value.ToCharArray();
                efsSheet = efs.Sheet.ToCharArray();

                if ((efsValue[0] == '#') && (efsSheet[0] != '&'))
                {
                    AddReportTable(efs); continue;
                }
                else
                    if ((efsValue[0] == 'P') && (efsSheet[0] != '&') && (efsValue.Length > 1) && (efsValue[1] == '_'))
                    {
                        AddToReportKey(efs); continue;
                    }
                    else
                        if (efsSheet[0] == '&')
                        {
                            AddToConfiguration(efs); continue;
                        }
                        else
                        {
                            AddToExcelReportTableText(efs); continue;
                        }
            }
        }

        /// <summary>
        /// Asks every table to compute its row positions; this runs only after the table texts have
        /// been assigned.
        /// </summary>
        private void FixPositions()
        {
            foreach (ExcelReportTable ert in this.m_TableList.Values)
            {
                ert.CalculateRowPositions();
            }
        }

        /// <summary>
        /// A text joins a table in two cases: it lies on the table's sheet inside the
        /// UpperleftRow..LowerrightRow and UpperleftColumn..LowerrightColumn rectangle, or it
        /// shares the row of that table's "*ROW" key. Assigned texts are removed from m_TableText
        /// afterwards, so SaveAs writes them through the table rows and not as free texts. A text
        /// may be attached to more than one table.
        /// </summary>
        private void FindReportTableFixTexts()
        {
            List<ExcelReportTableText> ListServedTableTexts = new List<ExcelReportTableText>();   // Markers of Services Attributes 

            foreach (ExcelReportTableText tet in m_TableText)
            {
                foreach (string myKey in m_TableList.Keys)
                {
                    // must be on the same Spreadsheet!
                    if (m_TableList[myKey].Sheet.Name.Equals(tet.ExcelStructure.Sheet))
                    {
                        // prüft ob tabellentext grundsätzlich innerhalb einer ExcelReportTable liegt
                        if (
                            (tet.ExcelStructure.iRow >= m_TableList[myKey].UpperleftRow) &&
                            (tet.ExcelStructure.iRow <= m_TableList[myKey].LowerrightRow) &&
                            (tet.ExcelStructure.iColumn >= m_TableList[myKey].UpperleftColumn) &&
                            (tet.ExcelStructure.iColumn <= m_TableList[myKey].LowerrightColumn)
                            )
                        {
                            m_TableList[myKey].TableTexts.Add(tet);
                            ListServedTableTexts.Add(tet);
                            // This continue only skips the *ROW check for the current table; the
                            // remaining tables are still tested.
                            continue;
                        }

                        foreach (ExcelReportTableKey KeySection in m_TableList[myKey].TableKeys.Values)
                        {
                            // Substring(2) drops the '#' and the one-character table id, so
                            // "#1*ROW" yields "*ROW".
                            if (KeySection.Efs.Value.Substring(2).Equals("*ROW"))  // ist das Keyword gefunden?
                            {
                                if ((tet.ExcelStructure.iRow == KeySection.Efs.iRow) && // prüft ob evtl noch Attribute in der Zeile und im der ExcelReportTable liegen
                                    (tet.ExcelStructure.Sheet.Equals(KeySection.Efs.Sheet)))
                                {
                                    m_TableList[myKey].TableTexts.Add(tet);
                                    ListServedTableTexts.Add(tet);
                                }
                            }
                        }
                    }
                }
            }

            // Removal waits until after the loops because m_TableText cannot be changed while it
            // is enumerated. A text listed twice here is simply not found the second time.
            foreach (ExcelReportTableText tet in ListServedTableTexts)
            {
                m_TableText.Remove(tet);
            }
        }


        private void CalculateRangeOfTableLists()
        {
            foreach (string mystr in m_TableList.Keys)
            {
                // Berechne Orientierungsdaten
                m_TableList[mystr].CalculateRange();
            }
        }

        /// <summary>
        /// For each sheet holding a table, CurrentRowNumber ends as the smallest row index of any
        /// '#' cell on that sheet. The null test seeds it with the first such cell found.
        /// </summary>
        private void FindCurrentRow()
        {
            foreach (string key in m_ExcelReportSheets.Keys)
                foreach (ExcelStructure efs in m_ExcelContent)
                    if (efs.Sheet == m_ExcelReportSheets[key].Name)
                        if (efs.Value[0] == '#')
                            if ((m_ExcelReportSheets[key].CurrentRowNumber == null) || (m_ExcelReportSheets[key].CurrentRowNumber > efs.iRow))
                                m_ExcelReportSheets[key].CurrentRowNumber = efs.iRow;
        }

        /// <summary>
        /// The character after '#' is the table id, so ids are single characters, and the rest is
        /// the key name. "#1Name" adds key "Name" to table "1", and "#1#Pos" adds sub key "Pos".
        /// "#1&amp;Cable&gt;5" adds key "&amp;Cable&gt;5" and also object kind "Cable" with 5,
        /// since Split('&amp;','&gt;') gives "", "Cable", "5". Values shorter than three
        /// characters, such as "#1", throw.
        /// </summary>
        private void AddReportTable(ExcelStructure efs)
        {
            char[] Excel = efs.Value.ToCharArray();
            if (Excel.Length < 3) throw new Exception(string.Format("Key {0} is invalid!", efs.Value));
            string TableId = Excel[1].ToString();
            string KeyName = efs.Value.Substring(2);
            string SubKeyName = null;
            if (KeyName[0] == '#')
            {
                SubKeyName = KeyName.Substring(1);
                KeyName = null;
            }

            // The first marker of a table creates it and binds it to the sheet it was found on.
            // Later new keys of that table are checked against that sheet.
            if (!m_TableList.ContainsKey(TableId))
            {
                m_TableList.Add(TableId, new ExcelReportTable(efs));

                if (!m_ExcelReportSheets.ContainsKey(efs.Sheet))
                    m_ExcelReportSheets.Add(efs.Sheet, new ExcelReportSheet(efs.Sheet));
                m_TableList[TableId].Sheet = m_ExcelReportSheets[efs.Sheet];
            }

            // Ist es ein normaler Key?
            if (KeyName != null)
                if (!m_TableList[TableId].TableKeys.ContainsKey(KeyName))
                {
                    // Same Keyvalues on different Sheets are not allowed at the moment.
                    if (!m_TableList[TableId].Sheet.Name.Equals(efs.Sheet))
                        throw new Exception(string.Format("Keys of the same Table are only allowed on one sheet! Key {0} is on Table {1} and Table {2}", TableId, efs.Sheet, m_TableList[TableId].Sheet.Name));

                    // A key name repeated within one table is skipped without error, so the first
                    // cell carrying it is the one that gets written.
                    m_TableList[TableId].TableKeys.Add(KeyName, new ExcelReportTableKey(efs));
                }
            // Spezieller Key einer Row
            if (SubKeyName != null)
            {
                // Subkey Hinzufügen
                m_TableList[TableId].ExcelReportTableKeySubKey.Add(SubKeyName, new ExcelReportTableSubKey(efs));

            }
            // Spezieller Key einer ObjectKind
            if (KeyName != null)
            {

                if (KeyName[0] == '&')
                {
                    string[] KeyObjectKind = KeyName.Split('&', '>');
                    // int.Parse throws when the text after '>' is not a number, as in
                    // "#1&Cable>x".
                    m_TableList[TableId].ObjectKinds.Add(KeyObjectKind[1], int.Parse(KeyObjectKind[2]));
                }
            }
        }

        private void AddToExcelReportTableText(ExcelStructure efs)
        {
            m_TableText.Add(new ExcelReportTableText(efs));
        }

        /// <summary>
        /// The lookup name is the value without its first two characters, so the template cell
        /// "P_Title" is addressed as "Title" in SetKeyValue. The same name appearing twice anywhere
        /// in the template throws.
        /// </summary>
        private void AddToReportKey(ExcelStructure efs)
        {
            // 1st Schritt  P_#1 -> #
            StringBuilder Excel = new StringBuilder();
            char[] EA = efs.Value.ToCharArray();
            for (int ii = 2; ii < EA.Length; ii++) Excel.Append(EA[ii]);

            // 2nd Schritt # -> 1
            if (!m_KeyList.ContainsKey(Excel.ToString()))  //Usage of Same keys are not allowed! - the system grabs the keys only in order
                m_KeyList.Add(Excel.ToString(), new ExcelReportKey(efs));
            else
                throw new Exception(string.Format("Double usage of a Key Value ({0})", efs.Value));  // collision!

        }

        /// <summary>
        /// The second character of the sheet name is the configuration id, so sheets "&amp;1A" and
        /// "&amp;1B" share one configuration. There, a later cell at the same row and column
        /// overwrites an earlier one.
        /// </summary>
        private void AddToConfiguration(ExcelStructure efs)
        {
            char[] excel = efs.Sheet.ToCharArray();
            string configurationId = excel[1].ToString();
            string configurationName = efs.Sheet; // actually this is not so great, but it seems like there is no convention for the configuration sheets
            ExcelReportConfiguration myConfiguration;

            // Alle Ehcten RTables bislang im Effektiven Reportbereich 1-9
            if (!m_configurationsList.ContainsKey(configurationId))
            {
                myConfiguration = new ExcelReportConfiguration(configurationId, configurationName);
                m_configurationsList.Add(configurationId, myConfiguration);
            }
            else
                myConfiguration = m_configurationsList[configurationId];

            myConfiguration.SetValue(efs.iRow, efs.iColumn, efs.Value);
        }

        // translates Texts in between of "<" and ">" - substitues the Text by the UI Language Code
        private Object GetTranslatedText(Object value)
        {
            // Only strings wrapped in angle brackets, such as "<I12>", are looked up. Without a
            // dictionary, for any other value, or when IsTranslated is false, the input comes back
            // unchanged.
            if ((m_systemTexts != null) && (value is string))
            {
                string str = (string)value;
                if (str.StartsWith("<") && (str.EndsWith(">")))
                {
                    SystemDictionaryItem sdi = m_systemTexts.Translate(str);
                    if (sdi.IsTranslated) value = sdi.TranslateValue;
                }
            }
            return value;
        }

        /// <summary>
        /// The key is the name without the "P_" prefix. The object is stored, and SaveAs writes it
        /// in preference to the key's own Value.
        /// </summary>
        public void SetKeyValue(string key, object value)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
            if (m_KeyList.ContainsKey(key))
                m_KeyList[key].ValueObject = value;
            else
                throw new KeyNotFoundException(string.Format("Key not found {0}", key));
        }

        public bool ContainsKey(string key)
        {
            if (m_KeyList.ContainsKey(key))
                return true;
            else return false;
        }

        /// <summary>
        /// Each call appends a new row to the write list, so rows appear in the saved report in
        /// creation order. The height is the default of the table's sheet, or 15.0 when the
        /// template declares none.
        /// </summary>
        public ExcelReportRow CreateRow(string tableId)
        {
            if (string.IsNullOrEmpty(tableId)) throw new ArgumentNullException("tableId");
            if (!m_TableList.ContainsKey(tableId)) throw new TableIdNotFoundException(string.Format("TableId not found {0}", tableId));

            double defaultRowHeight = m_defaultRowHeight;
            ExcelReportTable table = m_TableList[tableId];
            if (m_defaultRowHeights.ContainsKey(table.Sheet.Name)) defaultRowHeight = m_defaultRowHeights[table.Sheet.Name];

            ExcelReportRow row = new ExcelReportRow(m_TableList[tableId], defaultRowHeight);
            m_RowsToWrite.Add(row);
            return row;
        }

        public bool ContainsTableId(string tableId)
        {
            if (m_TableList.ContainsKey(tableId))
                return true;
            else return false;
        }
                
        /// <summary>
        /// The id is the single character after '&amp;' in the configuration sheet name; an unknown
        /// id gives null.
        /// </summary>
        public ExcelReportConfiguration GetConfiguration(string configurationId)
        {
            if (string.IsNullOrEmpty(configurationId)) throw new ArgumentNullException("configurationId");
            if (m_configurationsList.ContainsKey(configurationId))
                return m_configurationsList[configurationId];
            else
                return null;
        }

        public string GetSheetNameByTableId(string tableId)
        {
            if (string.IsNullOrEmpty(tableId)) throw new ArgumentNullException("tableId");
            if (m_TableList.ContainsKey(tableId))
                return m_TableList[tableId].Sheet.Name;
            else
                return null;
        }

        /// <summary>
        /// Writes into a fresh copy of the template in four passes: single keys; free texts; the
        /// rows from CreateRow with their page breaks, texts, keys and sub keys; and finally the
        /// configuration cells. Keys with neither ValueObject nor Value are skipped, as are row
        /// keys and sub keys whose ObjectValue is null.
        /// </summary>
        public void SaveAs(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("fileName");
            ExcelWriter myExcelWriter = new ExcelWriter(fileName);
            myExcelWriter.CopyOpenAndCleanTemplate(m_templateFilename);

            List<string> existingSheets = new List<string>();
            foreach (ExcelStructure efs in m_ExcelContent)
            {
                if (!existingSheets.Contains(efs.Sheet))
                    existingSheets.Add(efs.Sheet);
            }


            // Eigentlicher Schreibvorgang der einzelnen Zeilen
            Object cv;
            foreach (string mykey in m_KeyList.Keys)
            {
                ExcelReportKey key = m_KeyList[mykey];
                if (key.ValueObject != null)
                {
                    myExcelWriter.WriteIntoSheet(key.ExcelStructure.Sheet, key.ValueObject, key.ExcelStructure.CellReference, key.ExcelStructure.Cell, key.ExcelStructure.Row, key.ExcelStructure.Column, key.ExcelStructure.Merged);
                }
                else if (key.Value != null)
                    myExcelWriter.WriteIntoSheet(key.ExcelStructure.Sheet, key.Value, key.ExcelStructure.CellReference, key.ExcelStructure.Cell, key.ExcelStructure.Row, key.ExcelStructure.Column, key.ExcelStructure.Merged);
            }

            //  Schreiben der Texteinträge innerhalb des ReportSheets ( <I12><R04> )
            foreach (ExcelReportTableText myentry in m_TableText)
            {
                cv = GetTranslatedText(myentry.Value);
                myExcelWriter.WriteIntoSheet(
                                              myentry.ExcelStructure.Sheet,
                                              cv,
                                              myentry.ExcelStructure.CellReference,
                                              myentry.ExcelStructure.Cell,
                                              myentry.ExcelStructure.Row,
                                              myentry.ExcelStructure.Column,
                                              myentry.ExcelStructure.Merged);
            }

            // Schleife über gespeicherte Echte ReportTables

            foreach (ExcelReportRow erRow in m_RowsToWrite)
            {

                //  Schreiben eines Pagebreaks im Tabellenblatt / vor Row
                if (erRow.PageBreak)
                {
                    // The break goes in at the row's maxRow on its table's sheet, before any of
                    // the row's cells are written.
                    myExcelWriter.CreatePageBreak(erRow.Table.Sheet.Name, erRow.maxRow);
                }

                foreach (ExcelReportRowTableText erTableText in erRow.TableTexts)
                {
                    // Row texts pass through the same angle-bracket translation as free texts, but
                    // are written at the row's own reference instead of the template position.
                    cv = GetTranslatedText(erTableText.Text);
                    myExcelWriter.WriteIntoSheet(
                        erRow.Table.Sheet.Name,
                        cv,
                        erTableText.GetReference(),
                        erTableText.TableText.ExcelStructure.Cell,
                        erTableText.TableText.ExcelStructure.Row,
                        erTableText.TableText.ExcelStructure.Column,
                        erTableText.TableText.ExcelStructure.Merged);
                }

                // normale Attribute
                foreach (string myKey in erRow.TableKeys.Keys)
                {
                    if (erRow.TableKeys[myKey].ObjectValue != null)
                        myExcelWriter.WriteIntoSheet(erRow.TableKeys[myKey].TableKey.Efs.Sheet, erRow.TableKeys[myKey].ObjectValue, erRow.TableKeys[myKey].GetReference(), erRow.TableKeys[myKey].TableKey.Efs.Cell, erRow.TableKeys[myKey].TableKey.Efs.Row, erRow.TableKeys[myKey].TableKey.Efs.Column, erRow.TableKeys[myKey].TableKey.Efs.Merged);
                }

                // Spezielle Attribute
                if (erRow.SubRows.Count > 0)
                {
                    foreach (ExcelReportRowTableKeySubKey erRowTableKeySubKey in erRow.SubRows)
                        if (erRowTableKeySubKey.ObjectValue != null)
                        {
                            myExcelWriter.WriteIntoSheet(erRowTableKeySubKey.SubTableKey.Efs.Sheet, erRowTableKeySubKey.ObjectValue, erRowTableKeySubKey.GetReference(), erRowTableKeySubKey.SubTableKey.Efs.Cell, erRowTableKeySubKey.SubTableKey.Efs.Row, erRowTableKeySubKey.SubTableKey.Efs.Column, erRowTableKeySubKey.SubTableKey.Efs.Merged);
                        }
                }

            }

            //  Schreiben von zusätzlichem Inhalt im Sheet, der sich nicht im Rahmen einer Excelreporttable befindet
            foreach (ExcelStructure efs in m_ExcelContent)
            {
                //  Filter Systemheader ( bestimmte zeichen im Arbeitsblattnamen
                if (efs.Sheet[0] == '&')
                {
                    // Substring(2) drops the '&' and the configuration id, so a cell on sheet
                    // "&1Data" is copied to the same position on sheet "Data".
                    myExcelWriter.WriteIntoSheet(efs.Sheet.Substring(2), efs.Value, efs.CellReference, efs.Cell, efs.Row, efs.Column, efs.Merged);
                }

            }
            // Saving happens once, after all passes, with the system texts handed to the writer.
            myExcelWriter.SaveSheet(m_systemTexts);
        }
    }
}

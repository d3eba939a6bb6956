/*
 * Builds PDF reports with iTextSharp: a list of objects with their entrances, the remotes read
 * from one receiver, an event history, and the remotes assigned to one object entrance. Each
 * public PrintToFile overload opens a FileStream on the target path and calls InitilizeDocument to
 * create the A4 document and writer and write the shared heading block. It then appends one or
 * more tables from the Generuj* builders and closes the document, the writer and the stream in
 * that order. Overloads return true on success, or false when anything in the try block throws.
 * Every table uses borderless white cells, a bold header row, and rows sorted by a number or date
 * before they are written.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace VallaDor.Models
{
    /// <summary>
    /// Holds no fields, so nothing carries over between calls; each PrintToFile builds and closes
    /// its own Document, PdfWriter and FileStream, and one instance can be reused for any number of
    /// reports.
    /// </summary>
    public class PDF_FilesGenerator
    {
        #region Obiekty
        /// <summary>
        /// Wraps a single object in a one-element list and delegates to the list overload, so a
        /// one-object report has the same layout and the same true/false result as a list report.
        /// </summary>
        public bool PrintToFile(string file, Obiekt obiekt, string NIP)
        {
            List<Obiekt> obiekty = new List<Obiekt>();
            obiekty.Add(obiekt);
            return PrintToFile(file, obiekty, NIP);
        }
        /// <summary>
        /// Writes one heading carrying the NIP, then for each object a bold title line followed by
        /// its entrance table and two blank paragraphs as spacing. An empty list still produces a
        /// valid PDF that holds only the heading block.
        /// </summary>
        public bool PrintToFile(string file, List<Obiekt> listaObiektow, string NIP)
        {
            FileStream fs = null;
            try
            {
                string heading = "Baza obiektów i wjazdów. NIP: " + NIP;
                // Paragraphs are left-aligned, so indentation comes from these 16 leading spaces;
                // the object titles below use the same 16 spaces so they line up with the heading.
                heading = "                " + heading;
                // FileMode.Create overwrites an existing file, and FileShare.None keeps other
                // handles off the file while it is written. If the path is invalid or the file is
                // locked, the constructor throws and fs stays null.
                fs = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None);
                Document document;
                PdfWriter writer;
                // Must run before any document.Add, because InitilizeDocument is what opens the
                // document and writes the heading block that the content follows.
                InitilizeDocument(out document, out writer, fs, heading);

                // OrderBy returns a new list, so the caller's list keeps its own order. The sort
                // is stable, so objects with equal Numer keep their input order.
                listaObiektow = listaObiektow.OrderBy(x => x.Numer).ToList();
                for (int i = 0; i < listaObiektow.Count; i++)
                {
                    Obiekt o = listaObiektow[i];

                    // A bold 10-point Helvetica in CP1250 is built for every object; CP1250 is the
                    // Central European code page, which is what lets Polish letters in names
                    // render.
                    BaseFont blackbasefont_Obiekt = BaseFont.CreateFont("Helvetica-Bold", BaseFont.CP1250, BaseFont.EMBEDDED);
                    iTextSharp.text.Font iTextSharpFont_Obiekt = new iTextSharp.text.Font(blackbasefont_Obiekt, 10, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);

                    Paragraph p_obiekt = new Paragraph();
                    p_obiekt.Alignment = Element.ALIGN_LEFT;
                    // The title prints Nazwa, while the list is ordered by Numer; if the two
                    // differ, the titles appear in Numer order.
                    p_obiekt.Add(new Chunk("                Obiekt nr " + o.Nazwa, iTextSharpFont_Obiekt));
                    document.Add(p_obiekt);

                    // Wjazdy is copied into a list, and the table builder sorts that copy by
                    // entrance number.
                    document.Add(GenerujTabeleWjazdow(o.Wjazdy.ToList()));

                    // Two empty paragraphs separate one object's table from the next object's
                    // title.
                    document.Add(new Paragraph("\n"));
                    document.Add(new Paragraph("\n"));
                }

                // The document is closed first so pending content and the PDF structure are
                // written before the writer and the stream are released.
                document.Close();
                writer.Close();
                fs.Close();

                return true;
            }
            catch
            {
                // The null-conditional call covers the case where the FileStream constructor
                // itself threw and fs is still null. The caller gets only false, with no exception
                // detail.
                fs?.Close();
                return false;
            }
        }
        #endregion

        #region Odbiornik
        /// <summary>
        /// Writes one heading naming the receiver and its object and entrance numbers, followed by
        /// a single table of the remotes read from that receiver.
        /// </summary>
        public bool PrintToFile(string file, List<OdczytanyPilotOdbiornika> listaPilotow, Odbiornik o)
        {
            FileStream fs = null;
            try
            {
                // The heading spans two lines joined by a newline. A receiver named R1 on object
                // 3, entrance 2 gives "Zarejestrowane piloty odbiornika R1", then "Obiekt nr 3,
                // Wjazd nr 2" indented. A null anywhere in the o.Wjazd chain throws here and the
                // method returns false before any file is created.
                string heading = "Zarejestrowane piloty odbiornika " + o.Nazwa + "\n" +
                    "                Obiekt nr " + o.Wjazd.Obiekt.Numer.ToString() + ", Wjazd nr " + o.Wjazd.Wjazd.Numer.ToString();
                // The prefix indents only the first line; the second line carries its own 16
                // spaces after the newline.
                heading = "                " + heading;
                fs = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None);
                Document document;
                PdfWriter writer;
                InitilizeDocument(out document, out writer, fs, heading);
                // Picks the OdczytanyPilotOdbiornika table builder by the element type of the
                // list.
                document.Add(GenerujTabelePilotow(listaPilotow));

                document.Close();
                // Same closing order as the other overloads: document, then writer, then stream.
                writer.Close();
                fs.Close();

                return true;
            }
            catch
            {
                fs?.Close();
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Shared setup for every report. It creates an A4 document, attaches a PdfWriter over the
        /// given stream and opens the document. It then writes the bold 13-point heading, a smaller
        /// site line and a blank paragraph. Callers receive the open document and writer through
        /// out parameters and are responsible for closing both.
        /// </summary>
        private void InitilizeDocument(out Document document, out PdfWriter writer, FileStream fs, string strHeader)
        {
            document = new Document();
            document.SetPageSize(PageSize.A4);
            // Left and right margins become 10 points, while top and bottom keep the document's
            // defaults. Page size and margins are set before Open so the first page already uses
            // them.
            document.SetMargins(10, 10, document.TopMargin, document.BottomMargin);
            // The writer has to be attached before Open; content added to a document with no
            // writer attached produces no output.
            writer = PdfWriter.GetInstance(document, fs);
            document.Open();

            BaseFont header = BaseFont.CreateFont("Helvetica-Bold", BaseFont.CP1250, BaseFont.EMBEDDED);
            // The heading uses 13-point bold, the largest size in these reports; table text is 10
            // or 8 points.
            iTextSharp.text.Font iTextSharpFont_Heading = new iTextSharp.text.Font(header, 13, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);
            Paragraph p_heading = new Paragraph();
            p_heading.Alignment = Element.ALIGN_LEFT;
            p_heading.Add(new Chunk(strHeader, iTextSharpFont_Heading));
            document.Add(p_heading);

            BaseFont site_header = BaseFont.CreateFont("Helvetica", BaseFont.CP1250, BaseFont.EMBEDDED);
            // The site line uses regular Helvetica but with the BOLD style flag at 8 points, below
            // the heading.
            iTextSharp.text.Font iTextSharpFont_Site = new iTextSharp.text.Font(site_header, 8, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);
            Paragraph p_site_header = new Paragraph();
            p_heading.Alignment = Element.ALIGN_LEFT;
            p_site_header.Add(new Chunk("                          www.producent.example", iTextSharpFont_Site));
            document.Add(p_site_header);

            // The blank paragraph separates the heading block from the first table or title.
            document.Add(new Paragraph("\n"));
        }

        /// <summary>
        /// Builds a two-column table of entrance number and entrance text, with a header row
        /// followed by one row per entrance in ascending Numer order.
        /// </summary>
        private PdfPTable GenerujTabeleWjazdow(List<Wjazd> listaWjazdow)
        {
            // Widths are relative, so the columns take 20% and 80% of the table's width whatever
            // that width turns out to be.
            PdfPTable table = new PdfPTable(new float[] { 0.2f, 0.8f });
            // DefaultCell settings apply only to cells that AddCell creates from plain text or
            // phrases. Every cell here is an explicit PdfPCell, which is why each one sets its own
            // border and background below.
            table.DefaultCell.VerticalAlignment = PdfPCell.ALIGN_CENTER;
            table.DefaultCell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
            // Centres the table as a whole on the page; this is separate from the alignment of
            // text inside cells.
            table.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.DefaultCell.Border = PdfPCell.NO_BORDER;

            BaseFont headerbasefont_numer = BaseFont.CreateFont("Helvetica-Bold", BaseFont.CP1250, BaseFont.EMBEDDED);
            iTextSharp.text.Font iTextSharpFont_header_numer = new iTextSharp.text.Font(headerbasefont_numer, 10, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);

            PdfPCell cell_numer_naglowek = new PdfPCell();
            cell_numer_naglowek.Border = PdfPCell.NO_BORDER;
            cell_numer_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            // AddElement puts the cell in composite mode, where the content comes from the added
            // element rather than from the cell's own text properties.
            cell_numer_naglowek.AddElement(new Chunk("Numer wjazdu", iTextSharpFont_header_numer));
            table.AddCell(cell_numer_naglowek);

            PdfPCell cell_opis_naglowek = new PdfPCell();
            cell_opis_naglowek.Border = PdfPCell.NO_BORDER;
            cell_opis_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_opis_naglowek.AddElement(new Chunk("Nazwa wjazdu", iTextSharpFont_header_numer));
            table.AddCell(cell_opis_naglowek);

            // Sorts the caller's list copy by entrance number, so rows run 1, 2, 3 whatever order
            // Wjazdy had.
            listaWjazdow = listaWjazdow.OrderBy(x=>x.Numer).ToList();
            for(int i = 0; i<listaWjazdow.Count; i++)
            {
                Wjazd w = listaWjazdow[i];
                BaseFont bf_numer = BaseFont.CreateFont("Helvetica", BaseFont.CP1250, BaseFont.EMBEDDED);
                iTextSharp.text.Font iTextSharpFont_numer = new iTextSharp.text.Font(bf_numer, 10, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);

                PdfPCell cell_numer = new PdfPCell();
                PdfPCell cell_opis = new PdfPCell();

                cell_numer.Border = PdfPCell.NO_BORDER;
                cell_numer.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_opis.Border = PdfPCell.NO_BORDER;
                cell_opis.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_numer.AddElement(new Chunk(w.Numer.ToString(), iTextSharpFont_numer));
                // The "Nazwa wjazdu" column is filled from Opis.
                cell_opis.AddElement(new Chunk(w.Opis, iTextSharpFont_numer));

                // Exactly two cells are added per row, matching the two columns; a different count
                // would shift cells into the wrong columns.
                table.AddCell(cell_numer);
                table.AddCell(cell_opis);
            }

            return table;
        }

        #region History
        /// <summary>
        /// Writes a history report, an unindented "Historia" heading followed by one table of log
        /// entries. The table builder filters the entries, so the file can hold only the header
        /// row.
        /// </summary>
        public bool PrintToFile(string file, List<LogData> logs)
        {
            FileStream fs = null;
            try
            {
                // Unlike the other headings, this one gets no 16-space prefix and starts at the
                // left margin.
                string heading = "Historia";
                fs = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None);
                Document document;
                PdfWriter writer;
                InitilizeDocument(out document, out writer, fs, heading);
                document.Add(GenerujTabeleLogow(logs));

                document.Close();
                writer.Close();
                fs.Close();

                return true;
            }
            catch
            {
                fs?.Close();
                return false;
            }

        }

        /// <summary>
        /// Builds a seven-column table of log entries: a running number, date, event, remote type,
        /// signature, objects and expiry date. Only entries whose IsMachingTheSearchCriteria is
        /// true are written, in ascending dateTime order.
        /// </summary>
        private PdfPTable GenerujTabeleLogow(List<LogData> logs)
        {
            // The relative widths add up to 0.98 and are scaled to the table width, so the first
            // column gets 0.06 / 0.98, about 6.1%, and the Wydarzenie and Podpis columns about
            // 20.4% each.
            PdfPTable table = new PdfPTable(new float[] { 0.06f, 0.12f, 0.2f, 0.16f, 0.20f, 0.12f, 0.12f});
            table.DefaultCell.VerticalAlignment = PdfPCell.ALIGN_CENTER;
            table.DefaultCell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
            table.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.DefaultCell.Border = PdfPCell.NO_BORDER;

            BaseFont headerbasefont_naglowek = BaseFont.CreateFont("Helvetica-Bold", BaseFont.CP1250, BaseFont.EMBEDDED);
            // Header labels use 8-point bold, smaller than the entrance table's 10 points, so
            // seven columns fit the page width.
            iTextSharp.text.Font iTextSharpFont_naglowek = new iTextSharp.text.Font(headerbasefont_naglowek, 8, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);

            PdfPCell cell_numer_naglowek = new PdfPCell();
            cell_numer_naglowek.Border = PdfPCell.NO_BORDER;
            cell_numer_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_numer_naglowek.AddElement(new Chunk("L.p.", iTextSharpFont_naglowek));
            table.AddCell(cell_numer_naglowek);

            PdfPCell cell_data_naglowek = new PdfPCell();
            cell_data_naglowek.Border = PdfPCell.NO_BORDER;
            cell_data_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_data_naglowek.AddElement(new Chunk("Data", iTextSharpFont_naglowek));
            table.AddCell(cell_data_naglowek);

            PdfPCell cell_wydarzenie_Naglowek = new PdfPCell();
            cell_wydarzenie_Naglowek.Border = PdfPCell.NO_BORDER;
            cell_wydarzenie_Naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_wydarzenie_Naglowek.AddElement(new Chunk("Wydarzenie", iTextSharpFont_naglowek));
            table.AddCell(cell_wydarzenie_Naglowek);

            PdfPCell cell_typ_naglowek = new PdfPCell();
            cell_typ_naglowek.Border = PdfPCell.NO_BORDER;
            cell_typ_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_typ_naglowek.AddElement(new Chunk("Typ pilota", iTextSharpFont_naglowek));
            table.AddCell(cell_typ_naglowek);

            PdfPCell cell_podpis_naglowek = new PdfPCell();
            cell_podpis_naglowek.Border = PdfPCell.NO_BORDER;
            cell_podpis_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_podpis_naglowek.AddElement(new Chunk("Podpis", iTextSharpFont_naglowek));
            table.AddCell(cell_podpis_naglowek);

            PdfPCell cell_obiekty_naglowek = new PdfPCell();
            cell_obiekty_naglowek.Border = PdfPCell.NO_BORDER;
            cell_obiekty_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_obiekty_naglowek.AddElement(new Chunk("Obiekty", iTextSharpFont_naglowek));
            table.AddCell(cell_obiekty_naglowek);

            PdfPCell cell_dataWaznosci_naglowek = new PdfPCell();
            cell_dataWaznosci_naglowek.Border = PdfPCell.NO_BORDER;
            cell_dataWaznosci_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_dataWaznosci_naglowek.AddElement(new Chunk("Data ważności", iTextSharpFont_naglowek));
            table.AddCell(cell_dataWaznosci_naglowek);


            // The running number is kept apart from i because filtered entries are skipped;
            // numbering stays gapless in the printed table.
            int lp = 1;
            // Sorting by dateTime happens before filtering, so printed rows appear in
            // chronological order.
            logs = logs.OrderBy(x => x.dateTime).ToList();
            for (int i = 0; i < logs.Count; i++)
            {
                // Entries outside the search criteria produce no row and do not advance lp. With
                // three sorted entries where the second does not match, the printed rows are
                // numbered 1 and 2, the second row holding the third entry.
                if (!logs[i].IsMachingTheSearchCriteria)
                    continue;
                LogData ld = logs[i];

                BaseFont bf = BaseFont.CreateFont("Helvetica", BaseFont.CP1250, BaseFont.EMBEDDED);
                // All body text uses 8-point Helvetica with the BOLD style.
                iTextSharp.text.Font iTextSharpFont = new iTextSharp.text.Font(bf, 8, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);

                PdfPCell cell_numer = new PdfPCell();
                cell_numer.Border = PdfPCell.NO_BORDER;
                cell_numer.BackgroundColor = iTextSharp.text.BaseColor.White;

                PdfPCell cell_data = new PdfPCell();
                cell_data.Border = PdfPCell.NO_BORDER;
                cell_data.BackgroundColor = iTextSharp.text.BaseColor.White;

                PdfPCell cell_wydarzenie = new PdfPCell();
                cell_wydarzenie.Border = PdfPCell.NO_BORDER;
                cell_wydarzenie.BackgroundColor = iTextSharp.text.BaseColor.White;

                PdfPCell cell_typ = new PdfPCell();
                cell_typ.Border = PdfPCell.NO_BORDER;
                cell_typ.BackgroundColor = iTextSharp.text.BaseColor.White;

                PdfPCell cell_podpis = new PdfPCell();
                cell_podpis.Border = PdfPCell.NO_BORDER;
                cell_podpis.BackgroundColor = iTextSharp.text.BaseColor.White;

                PdfPCell cell_obiekty = new PdfPCell();
                cell_obiekty.Border = PdfPCell.NO_BORDER;
                cell_obiekty.BackgroundColor = iTextSharp.text.BaseColor.White;

                PdfPCell cell_dataWaznosci = new PdfPCell();
                cell_dataWaznosci.Border = PdfPCell.NO_BORDER;
                cell_dataWaznosci.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_numer.AddElement(new Chunk(lp.ToString(), iTextSharpFont));
                // Cell texts come from the entry's _View properties as they are; no formatting
                // happens here.
                cell_data.AddElement(new Chunk(ld.dateTime_View, iTextSharpFont));
                cell_wydarzenie.AddElement(new Chunk(ld.logType_View, iTextSharpFont));
                cell_typ.AddElement(new Chunk(ld.typPilotaEnum_View, iTextSharpFont));
                cell_podpis.AddElement(new Chunk(ld.podpis_View, iTextSharpFont));
                cell_obiekty.AddElement(new Chunk(ld.obiekty_View, iTextSharpFont));
                cell_dataWaznosci.AddElement(new Chunk(ld.expirationDate_View, iTextSharpFont));

                // Cells are added in the same order as the header labels, seven per row;
                // reordering either list without the other would misalign columns.
                table.AddCell(cell_numer);
                table.AddCell(cell_data);
                table.AddCell(cell_wydarzenie);
                table.AddCell(cell_typ);
                table.AddCell(cell_podpis);
                table.AddCell(cell_obiekty);
                table.AddCell(cell_dataWaznosci);

                // Incremented only after a row is written, so skipped entries never use up a
                // number.
                lp++;
            }

            return table;
        }
        #endregion

        #region Pilot
        /// <summary>
        /// Builds the six-column table of remotes read from a receiver: number, signature,
        /// description, created, validity and state. Rows are ordered by DataStworzenia and
        /// numbered from 1.
        /// </summary>
        private PdfPTable GenerujTabelePilotow(List<OdczytanyPilotOdbiornika> listaPilotow)
        {
            // Relative widths add up to 1.0, so each value is directly that column's share: 34%
            // for Opis and 28% for Podpis.
            PdfPTable table = new PdfPTable(new float[] { 0.06f, 0.28f, 0.34f, 0.1f, 0.1f, 0.12f});
            table.DefaultCell.VerticalAlignment = PdfPCell.ALIGN_CENTER;
            table.DefaultCell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
            table.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.DefaultCell.Border = PdfPCell.NO_BORDER;

            BaseFont headerbasefont_naglowek = BaseFont.CreateFont("Helvetica-Bold", BaseFont.CP1250, BaseFont.EMBEDDED);
            iTextSharp.text.Font iTextSharpFont_naglowek = new iTextSharp.text.Font(headerbasefont_naglowek, 8, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);

            PdfPCell cell_numer_naglowek = new PdfPCell();
            cell_numer_naglowek.Border = PdfPCell.NO_BORDER;
            cell_numer_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_numer_naglowek.AddElement(new Chunk("L.p.", iTextSharpFont_naglowek));
            table.AddCell(cell_numer_naglowek);

            PdfPCell cell_podpis_naglowek = new PdfPCell();
            cell_podpis_naglowek.Border = PdfPCell.NO_BORDER;
            cell_podpis_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_podpis_naglowek.AddElement(new Chunk("Podpis", iTextSharpFont_naglowek));
            table.AddCell(cell_podpis_naglowek);

            PdfPCell cell_opis_naglowek = new PdfPCell();
            cell_opis_naglowek.Border = PdfPCell.NO_BORDER;
            cell_opis_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_opis_naglowek.AddElement(new Chunk("Opis", iTextSharpFont_naglowek));
            table.AddCell(cell_opis_naglowek);

            PdfPCell cell_data_naglowek = new PdfPCell();
            cell_data_naglowek.Border = PdfPCell.NO_BORDER;
            cell_data_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_data_naglowek.AddElement(new Chunk("Utworzony", iTextSharpFont_naglowek));
            table.AddCell(cell_data_naglowek);

            PdfPCell cell_waznosc_naglowek = new PdfPCell();
            cell_waznosc_naglowek.Border = PdfPCell.NO_BORDER;
            cell_waznosc_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_waznosc_naglowek.AddElement(new Chunk("Ważność", iTextSharpFont_naglowek));
            table.AddCell(cell_waznosc_naglowek);

            PdfPCell cell_stan_naglowek = new PdfPCell();
            cell_stan_naglowek.Border = PdfPCell.NO_BORDER;
            cell_stan_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_stan_naglowek.AddElement(new Chunk("Stan", iTextSharpFont_naglowek));
            table.AddCell(cell_stan_naglowek);

            // Rows are ordered by the DataStworzenia value, the same value printed in the
            // Utworzony column.
            listaPilotow = listaPilotow.OrderBy(x => x.DataStworzenia).ToList();
            for (int i = 0; i < listaPilotow.Count; i++)
            {
                OdczytanyPilotOdbiornika pilot = listaPilotow[i];

                BaseFont bf = BaseFont.CreateFont("Helvetica", BaseFont.CP1250, BaseFont.EMBEDDED);
                iTextSharp.text.Font iTextSharpFont = new iTextSharp.text.Font(bf, 8, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);

                PdfPCell cell_numer = new PdfPCell();
                PdfPCell cell_podpis = new PdfPCell();
                PdfPCell cell_opis = new PdfPCell();
                PdfPCell cell_data = new PdfPCell();
                PdfPCell cell_waznosc = new PdfPCell();
                PdfPCell cell_stan = new PdfPCell();

                cell_numer.Border = PdfPCell.NO_BORDER;
                cell_numer.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_podpis.Border = PdfPCell.NO_BORDER;
                cell_podpis.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_opis.Border = PdfPCell.NO_BORDER;
                cell_opis.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_data.Border = PdfPCell.NO_BORDER;
                cell_data.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_waznosc.Border = PdfPCell.NO_BORDER;
                cell_waznosc.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_stan.Border = PdfPCell.NO_BORDER;
                cell_stan.BackgroundColor = iTextSharp.text.BaseColor.White;

                // No entries are filtered here, so the position i + 1 in the sorted list is the
                // printed number.
                cell_numer.AddElement(new Chunk((i + 1).ToString(), iTextSharpFont));
                cell_podpis.AddElement(new Chunk(pilot.Podpis, iTextSharpFont));
                cell_opis.AddElement(new Chunk(pilot.Opis, iTextSharpFont));
                cell_data.AddElement(new Chunk(pilot.DataStworzenia, iTextSharpFont));
                cell_waznosc.AddElement(new Chunk(pilot.DataWaznosci, iTextSharpFont));
                // The Stan column takes IsBlocked_String as it is.
                cell_stan.AddElement(new Chunk(pilot.IsBlocked_String, iTextSharpFont));

                // Six cells per row, in header order, matching the six column widths.
                table.AddCell(cell_numer);
                table.AddCell(cell_podpis);
                table.AddCell(cell_opis);
                table.AddCell(cell_data);
                table.AddCell(cell_waznosc);
                table.AddCell(cell_stan);
            }

            return table;
        }
        #endregion

        #region PilotyObiektuWjazdu
        /// <summary>
        /// Writes the remotes of one object entrance: a heading with the object and entrance
        /// numbers, then one table from the PilotData builder.
        /// </summary>
        public bool PrintToFile(string fileName, 
                        System.Collections.ObjectModel.ObservableCollection<PilotData> listaObiektowWjazdyPiloty_Lista,
                        string nIP,
                        Obiekt o,
                        Wjazd w)
        {
            FileStream fs = null;
            try
            {
                // Only the Numer values of o and w are read; a null o or w throws here and the
                // method returns false.
                string heading = "Piloty Obiektu nr " + o.Numer.ToString() + ", Wjazd nr " + w.Numer.ToString();
                heading = "                " + heading;
                fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                Document document;
                PdfWriter writer;

                InitilizeDocument(out document, out writer, fs, heading);

                // The ObservableCollection is copied into a List, which selects the PilotData
                // overload of GenerujTabelePilotow; sorting inside the builder leaves the
                // collection's order untouched.
                document.Add(GenerujTabelePilotow(listaObiektowWjazdyPiloty_Lista.ToList()));

                document.Close();
                writer.Close();
                fs.Close();

                return true;
            }
            catch
            {
                fs?.Close();
                return false;
            }
        }

        

        /// <summary>
        /// Overload of the remote table for PilotData, with six columns: number, type, signature,
        /// description, creation date and validity date. Missing signature or validity values print
        /// as dashes.
        /// </summary>
        private PdfPTable GenerujTabelePilotow(List<PilotData> listaPilotow)
        {
            // These widths also add up to 1.0, but the column order differs from the receiver
            // table, with Typ pilota second.
            PdfPTable table = new PdfPTable(new float[] { 0.06f, 0.12f, 0.28f, 0.34f, 0.1f, 0.1f });
            table.DefaultCell.VerticalAlignment = PdfPCell.ALIGN_CENTER;
            table.DefaultCell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
            table.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.DefaultCell.Border = PdfPCell.NO_BORDER;

            BaseFont headerbasefont_naglowek = BaseFont.CreateFont("Helvetica-Bold", BaseFont.CP1250, BaseFont.EMBEDDED);
            iTextSharp.text.Font iTextSharpFont_naglowek = new iTextSharp.text.Font(headerbasefont_naglowek, 8, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);

            PdfPCell cell_numer_naglowek = new PdfPCell();
            cell_numer_naglowek.Border = PdfPCell.NO_BORDER;
            cell_numer_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_numer_naglowek.AddElement(new Chunk("L.p.", iTextSharpFont_naglowek));
            table.AddCell(cell_numer_naglowek);

            PdfPCell cell_typPilota_naglowek = new PdfPCell();
            cell_typPilota_naglowek.Border = PdfPCell.NO_BORDER;
            cell_typPilota_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_typPilota_naglowek.AddElement(new Chunk("Typ pilota", iTextSharpFont_naglowek));
            table.AddCell(cell_typPilota_naglowek);

            PdfPCell cell_podpisPilota_naglowek = new PdfPCell();
            cell_podpisPilota_naglowek.Border = PdfPCell.NO_BORDER;
            cell_podpisPilota_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_podpisPilota_naglowek.AddElement(new Chunk("Podpis", iTextSharpFont_naglowek));
            table.AddCell(cell_podpisPilota_naglowek);

            PdfPCell cell_opisPilota_naglowek = new PdfPCell();
            cell_opisPilota_naglowek.Border = PdfPCell.NO_BORDER;
            cell_opisPilota_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_opisPilota_naglowek.AddElement(new Chunk("Opis", iTextSharpFont_naglowek));
            table.AddCell(cell_opisPilota_naglowek);

            PdfPCell cell_NrSeryjnyPilota_Naglowek = new PdfPCell();
            cell_NrSeryjnyPilota_Naglowek.Border = PdfPCell.NO_BORDER;
            cell_NrSeryjnyPilota_Naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            // This column is labelled "Utworzony" and is filled from serialDate below.
            cell_NrSeryjnyPilota_Naglowek.AddElement(new Chunk("Utworzony", iTextSharpFont_naglowek));
            table.AddCell(cell_NrSeryjnyPilota_Naglowek);

            PdfPCell cell_Data_naglowek = new PdfPCell();
            cell_Data_naglowek.Border = PdfPCell.NO_BORDER;
            cell_Data_naglowek.BackgroundColor = iTextSharp.text.BaseColor.White;
            cell_Data_naglowek.AddElement(new Chunk("Ważność", iTextSharpFont_naglowek));
            table.AddCell(cell_Data_naglowek);



            // Rows are ordered by serialDate, the value shown in the Utworzony column.
            listaPilotow = listaPilotow.OrderBy(x => x.serialDate).ToList();
            for (int i = 0; i < listaPilotow.Count; i++)
            {
                PilotData pilot = listaPilotow[i];

                BaseFont bf = BaseFont.CreateFont("Helvetica", BaseFont.CP1250, BaseFont.EMBEDDED);
                iTextSharp.text.Font iTextSharpFont = new iTextSharp.text.Font(bf, 8, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);

                PdfPCell cell_lp = new PdfPCell();
                PdfPCell cell_typPilota = new PdfPCell();
                PdfPCell cell_podpisPilota = new PdfPCell();
                PdfPCell cell_opisPilota = new PdfPCell();
                PdfPCell cell_NrSeryjnyPilota = new PdfPCell();
                PdfPCell cell_Data = new PdfPCell();

                cell_lp.Border = PdfPCell.NO_BORDER;
                cell_lp.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_typPilota.Border = PdfPCell.NO_BORDER;
                cell_typPilota.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_podpisPilota.Border = PdfPCell.NO_BORDER;
                cell_podpisPilota.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_opisPilota.Border = PdfPCell.NO_BORDER;
                cell_opisPilota.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_NrSeryjnyPilota.Border = PdfPCell.NO_BORDER;
                cell_NrSeryjnyPilota.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_Data.Border = PdfPCell.NO_BORDER;
                cell_Data.BackgroundColor = iTextSharp.text.BaseColor.White;

                cell_lp.AddElement(new Chunk((i + 1).ToString(), iTextSharpFont));
                cell_typPilota.AddElement(new Chunk(pilot.typPilotaEnum_View,iTextSharpFont));

                // A null signature prints as five dashes instead of reading DisplayValue.
                if(pilot.podpis!=null)
                    cell_podpisPilota.AddElement(new Chunk(pilot.podpis.DisplayValue, iTextSharpFont));
                else
                    cell_podpisPilota.AddElement(new Chunk("-----", iTextSharpFont));

                cell_opisPilota.AddElement(new Chunk(pilot.opis, iTextSharpFont));
                // Day, month and year are joined with dots without zero padding, so day 5 of month
                // 3 prints as "5.3." followed by the year.
                cell_NrSeryjnyPilota.AddElement(new Chunk(pilot.serialDate.Day.ToString() + "." + pilot.serialDate.Month.ToString() + "." + pilot.serialDate.Year.ToString(), iTextSharpFont));

                // dataWaznosci is nullable; with no value the column shows five dashes, and
                // otherwise it uses the same unpadded day.month.year format.
                if (pilot.dataWaznosci.HasValue)
                    cell_Data.AddElement(new Chunk(pilot.dataWaznosci.Value.Day.ToString() + "." + pilot.dataWaznosci.Value.Month.ToString() + "." + pilot.dataWaznosci.Value.Year.ToString(), iTextSharpFont));
                else
                    cell_Data.AddElement(new Chunk("-----", iTextSharpFont));

                // Six cells per row, in the same order as the six header labels.
                table.AddCell(cell_lp);
                table.AddCell(cell_typPilota);
                table.AddCell(cell_podpisPilota);
                table.AddCell(cell_opisPilota);
                table.AddCell(cell_NrSeryjnyPilota);
                table.AddCell(cell_Data);
            }

            return table;
        }
        #endregion
    }
}

/*
 * Holds the unit or component currently shown in the data pane and exposes its visible properties
 * and documents as one bindable list. When the shown item changes, the old item's PDF temp files
 * are deleted, the new item's base64 PDF content is written to fresh temp files, and both property
 * names are notified. The finalizer deletes the files of whatever item is current at that point.
 */
using BelviLix.Plugins.Models.AHU;
using BrivoLin.ViewModels;
using System.Collections.Generic;
using System.IO;

namespace BelviLix.Plugins.ViewModels
{
    public class AhuDataViewModel : VMBase
    {
        PluginAhu currentAhuOrComponent;

        public AhuDataViewModel(PluginAhu current)
        {
            Ahu = current;
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the object, so the last item's temp files
        /// stay on disk until then.
        /// </summary>
        ~AhuDataViewModel()
        {
            DeletePdfs();
        }

        public PluginAhu Ahu
        {
            get
            {
                return currentAhuOrComponent;
            }
            set
            {
                if (currentAhuOrComponent != value)
                {
                    // DeletePdfs reads the field, so it has to run before the assignment while the
                    // field still points to the old item; CreatePdfs then works on the new one.
                    DeletePdfs();
                    currentAhuOrComponent = value;
                    CreatePdfs();

                    NotifyPropertyChanged("Ahu");
                    NotifyPropertyChanged("AhuData");
                }
            }
        }

        /// <summary>
        /// Rebuilt on every read and returns null when no item is set. URL documents with non-empty
        /// content show that content as their value, PDF documents show "Open", and each document's
        /// ID is copied from its description. Properties are kept only when their Visibility is
        /// "true" in any letter case, and all documents follow the properties.
        /// </summary>
        public ModelProperties AhuData
        {
            get
            {
                if (Ahu != null)
                {
                    foreach (DocumentProperty doc in Ahu.Documents)
                    {
                        // Types are compared in lower case, so "URL" and "Pdf" match too; a URL
                        // document with empty content keeps whatever value it had.
                        if (doc.Type.ToLower().CompareTo("url") == 0 && !string.IsNullOrEmpty(doc.Content))
                        {
                            doc.Value = doc.Content;
                        }
                        else if (doc.Type.ToLower().CompareTo("pdf") == 0)
                        {
                            doc.Value = "Open";
                        }
                        doc.ID = doc.Description;
                    }

                    ModelProperties data = new ModelProperties();
                    data.AddRange(Ahu.Properties.FindAll(p => p.Visibility.ToLower() == "true"));
                    data.AddRange(Ahu.Documents);

                    return data;
                }
                return null;
            }
            private set
            { }
        }

        void DeletePdfs()
        {
            if (currentAhuOrComponent == null || currentAhuOrComponent.CustomerData == null)
            {
                return;
            }
            string tempPath = Utils.GetApplicationTempPath(currentAhuOrComponent.CustomerData.ApplicationName);
            List<DocumentProperty> pdfDocs = currentAhuOrComponent.Documents.FindAll(d => d.Type.ToLower() == "pdf");
            foreach (DocumentProperty pdfProp in pdfDocs)
            {
                try
                {
                    // Any delete failure is swallowed so that one locked or missing file does not
                    // stop the remaining deletions.
                    if (File.Exists(pdfProp.FileName))
                        File.Delete(pdfProp.FileName);
                }
                catch { }
            }
        }

        void CreatePdfs()
        {
            if (currentAhuOrComponent == null || currentAhuOrComponent.CustomerData == null)
            {
                return;
            }
            string tempPath = Utils.GetApplicationTempPath(currentAhuOrComponent.CustomerData.ApplicationName);
            List<DocumentProperty> pdfDocs = currentAhuOrComponent.Documents.FindAll(d => d.Type.ToLower() == "pdf");
            foreach (DocumentProperty pdfProp in pdfDocs)
            {
                try
                {
                    // Content that is not valid base64, or a failed write, drops into the catch,
                    // which leaves the document without a file name and marks its value.
                    byte[] pdfBytes = System.Convert.FromBase64String(pdfProp.Content);
                    // A new GUID name is appended directly to the returned temp path by string
                    // concatenation, so two items never share a file.
                    string tempFilePath = tempPath + System.Guid.NewGuid().ToString() + ".pdf";
                    File.WriteAllBytes(tempFilePath, pdfBytes);
                    pdfProp.FileName = tempFilePath;
                }
                catch
                {
                    pdfProp.FileName = string.Empty;
                    pdfProp.Value = "Bad format";
                }
            }
        }
    }
}

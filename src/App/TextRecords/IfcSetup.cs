using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RvBatchTransmit.ViewModels;

namespace App.TextRecords
{
    /// <summary>
    ///     Writes the IFC file header set in the window into the project information, so the IFC file carries it.
    /// </summary>
    internal static class IfcSetupOperations
    {
        public static void WriteHeader(Document document)
        {
            IfcHeaderViewModel header = RvBatchTransmit.App.Data.IfcHeaderModel;
            WriteProjectInformation(document, "IFC file header", new Dictionary<string, string>
            {
                { "IfcFileDescription", header.FileDescription },
                { "IfcAuthorFirstName", header.AuthorFirstName },
                { "IfcAuthorLastName", header.AuthorLastName },
                { "IfcOrganization", header.Organization },
                { "IfcAuthorization", header.Authorization },
                { "IfcApplicationName", header.ApplicationName },
                { "IfcVersionNumber", header.VersionNumber }
            });
        }

        internal static void WriteProjectInformation(Document document, string transactionName, Dictionary<string, string> values)
        {
            using (Transaction transaction = new Transaction(document, transactionName))
            {
                transaction.Start();
                ProjectInfo projectInfo = document.ProjectInformation;
                foreach (var value in values.Where(v => v.Value != null)) projectInfo.LookupParameter(value.Key)?.Set(value.Value);
                transaction.Commit();
            }
        }
    }

    /// <summary>
    ///     Writes the IFC address set in the window into the project information.
    /// </summary>
    internal static class IfcSetupExtras
    {
        public static void WriteAddress(Document document)
        {
            IfcAddressViewModel address = RvBatchTransmit.App.Data.IfcAddressModel;
            IfcSetupOperations.WriteProjectInformation(document, "IFC address", new Dictionary<string, string>
            {
                { "IfcAddressPurpose", address.SelectedPurpose?.Purpose },
                { "IfcAddressDescription", address.Description },
                { "IfcAddressLine1", address.AddressLine1 },
                { "IfcAddressLine2", address.AddressLine2 },
                { "IfcAddressTownOrCity", address.TownOrCity },
                { "IfcAddressRegionOrState", address.RegionOrState },
                { "IfcAddressPostalCode", address.PostalCode },
                { "IfcAddressCountry", address.Country }
            });
        }
    }

    /// <summary>
    ///     Writes the IFC classification set in the window into the project information.
    /// </summary>
    internal static class IfcDefaultsOperations
    {
        public static void WriteClassification(Document document)
        {
            IfcClassificationViewModel classification = RvBatchTransmit.App.Data.IfcClassificationModel;
            IfcSetupOperations.WriteProjectInformation(document, "IFC classification", new Dictionary<string, string>
            {
                { "IfcClassificationName", classification.Name },
                { "IfcClassificationSource", classification.Source },
                { "IfcClassificationEdition", classification.Edition },
                { "IfcClassificationEditionDate", classification.EditionDate },
                { "IfcClassificationLocation", classification.Location }
            });
        }
    }
}

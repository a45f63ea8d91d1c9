/*
 * Saves a note for an auto lead by handing it, with the CRM note URL under Global.BaseCRMUrl, to
 * ServiceResult.Save and returning its success flag.
 */
using System.Threading.Tasks;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class Note
    {
        public Note()
        {
        }

        public int AutoLeadID { get; set; }
        public string Type { get; set; }
        public string Content { get; set; }

        public static async Task<bool> Save(int autoLeadId, int typeId, string content)
        {
            var note = new Note();
            note.AutoLeadID = autoLeadId;
            // Only 0 and 1 have their own codes; every other typeId, such as 2 or -1, becomes "T".
            note.Type = typeId == 0 ? "G" : typeId == 1 ? "M" : "T";
            note.Content = content;

            var url = string.Format("{0}customers/contacts/note", Global.BaseCRMUrl);
            var result = await ServiceResult.Save(note, url, true);
            return result.Success;
        }
    }
}

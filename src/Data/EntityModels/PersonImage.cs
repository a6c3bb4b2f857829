/*
 * Row shape of table person_image: a person's full picture and its thumbnail, both as raw bytes.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.Data.EntityModels
{
    [Table("person_image")]
    public class PersonImage
    {
        public int person_id { get; set; }
        public byte[] image { get; set; }
        public byte[] image_thumbnail { get; set; }
    }
}

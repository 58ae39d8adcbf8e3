/*
 * Describes a POS device record: serial, brand and linked MerchantManageID, plus company,
 * soft-delete flag and create, modify and delete audit fields.
 */
namespace Luck.Garvetra.DTO
{
    public class CompPosDeviceNew
    {
       
        public string Id { get; set; }

        public string DeviceSN { get; set; }

        public string DeviceBrand { get; set; }

        public string MerchantManageID { get; set; }

        public string Remark { get; set; }

        public int CompID { get; set; }
        /// <summary>
        /// IsDelete is an int flag, not a bool.
        /// </summary>
        public int IsDelete { get; set; }

        public int CreateUid { get; set; }

        public long CreateTime { get; set; }

        public long ModifyTime { get; set; }

        public int ModifyUid { get; set; }

        public long DeleteTime { get; set; }

        public int DeleteUid { get; set; }




    }

}

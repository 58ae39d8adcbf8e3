namespace Luck.Server.Domain.Entities.BraneTia
{
    public class BraneTia_CustomFieldVal : BraneTiaEntityBase
    {
        /// <summary>
        /// One custom field value attached to a record. CustomType uses the same numbers as
        /// BraneTia_CustomField.Type, where 0 is a bill, 1 a member, 2 a card item and 3 goods.
        /// </summary>
        public string CustomID { get; set; }  
        
        public int CompID { get; set; }  
        
        public int CustomType { get; set; }  
        
        public string ModelID { get; set; }  
        
        public string ModelValue { get; set; }  
    }
}

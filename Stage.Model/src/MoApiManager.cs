/*
 * Entity for one API entry, holding its name, description, status, creation time and an optional
 * key id, plus the MoApiRelation rows that link it to MoApiUser accounts.
 */
namespace Stage.Model
{
    using System;
    using System.Collections.Generic;
    
    public partial class MoApiManager
    {
        public MoApiManager()
        {
            // Starting with an empty set means MoApiRelations is never null on a new instance.
            this.MoApiRelations = new HashSet<MoApiRelation>();
        }
    
        public int ApiId { get; set; }
        public string ApiName { get; set; }
        public string ApiDes { get; set; }
        public int Status { get; set; }
        public System.DateTime CreateTime { get; set; }
        public Nullable<int> ApiKeyId { get; set; }
    
        public virtual ICollection<MoApiRelation> MoApiRelations { get; set; }
    }
}

/*
 * Entity for one log row, holding a function name, client and server IP strings, a creation time
 * and free-text content.
 */
namespace Stage.Model
{
    using System;
    
    public partial class MoLog
    {
        public int LogId { get; set; }
        public string FunName { get; set; }
        public string UserIp { get; set; }
        public string ServerIp { get; set; }
        public System.DateTime CreateTime { get; set; }
        public string LogContent { get; set; }
    }
}

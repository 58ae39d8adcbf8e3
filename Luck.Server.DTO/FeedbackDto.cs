/*
 * Four shapes of a feedback record: the full form, the input a user submits, the output for
 * listing, and a filter by code and master ID. Input lacks Version, State and CreateTime; output
 * drops Code and MasterID and adds ID.
 */
using System;

namespace Luck.Server.DTO
{
    public class FeedbackDto
    {
        public string Code { get; set; }

        public string MasterID { get; set; }

        public string Name { get; set; }
        public string Phone { get; set; }

        public int Version { get; set; }

        public string Message { get; set; }

        public int MessageType { get; set; }

        public int State { get; set; }
        /// <summary>
        /// CreateTime is a non-nullable DateTime, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime CreateTime { get; set; }
    }

    public class FeedbackInputDto
    {
        public string Code { get; set; }

        public string MasterID { get; set; }

        public string Name { get; set; }

        public string Phone { get; set; }

        public string Message { get; set; }

        public int MessageType { get; set; }
    }

    public class FeedbackOutputDto
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Phone { get; set; }

        public int Version { get; set; }

        public string Message { get; set; }

        public int MessageType { get; set; }

        public int State { get; set; }

        public DateTime CreateTime { get; set; }
    }

    public class FeedbackFilterDto
    {
        public string Code { get; set; }

        public string MasterID { get; set; }
    }
}

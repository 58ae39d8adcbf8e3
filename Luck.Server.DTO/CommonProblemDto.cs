/*
 * A question and answer pair with an identifier and an integer version number.
 */
using System;

namespace Luck.Server.DTO
{
   public class CommonProblemDto
    {
        public int ID { get; set; }
        public string Problem { get; set; }
        public string Answer { get; set; }
        public int Version { get; set; }
    }
}

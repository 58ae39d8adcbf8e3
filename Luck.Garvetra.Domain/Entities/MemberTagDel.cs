/*
 * Records one member-tag deletion: member, tag, company, deletion time and action type.
 */
namespace Luck.Garvetra.Domain.Entities;

public class MemberTagDel
{
    public string Id { get; set; }

    public string MemID { get; set; }

    public string MemTagID { get; set; }

    public int CompID { get; set; }

    public long DelTime { get; set; }

    public int ActionType { get; set; }
}

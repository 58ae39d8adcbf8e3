/*
 * Declares an empty class with no properties, so it carries no data.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    public class MpMemDto
    {
    }
}

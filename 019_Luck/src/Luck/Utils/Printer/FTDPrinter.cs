namespace Luck.Utils.Printer
{
}

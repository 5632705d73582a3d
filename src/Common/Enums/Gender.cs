/*
 * Gender values with Unknown as zero, the default for an unset field.
 */
namespace welbeTra.Core.Common.Enums
{
public enum Gender
{
Unknown	= 0,
Male = 1,
Female = 2
}
}

// Holds no types: windows/MoreAuditionWindow imports this namespace, so it only has to exist.
namespace elteNia.Server.detail
{
}

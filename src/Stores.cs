/// <summary>
/// The store namespace that ButtonToggle and ButtonRemoveAds import. The purchase code itself,
/// Purchaser, is in the global namespace, where GlobalServices and the shop name it.
/// </summary>
namespace Stores
{
}

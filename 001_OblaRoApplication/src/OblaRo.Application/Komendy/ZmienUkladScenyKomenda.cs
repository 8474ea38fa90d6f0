/*
 * Immutable command record whose only member is a single UkladSceny value.
 */
using OblaRo.Domain.Enumy;
namespace OblaRo.Application.Komendy;
public sealed record ZmienUkladScenyKomenda(UkladSceny Uklad);

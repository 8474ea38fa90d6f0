/*
 * Event status; Wydarzenie.Utworz starts at Offline.
 */
namespace OblaRo.Domain.Enumy;

public enum StatusWydarzenia
{
    Offline,
    Live
}

/*
 * Event session record with a start time and an optional end. It has only a private constructor
 * and private setters, and no factory or methods.
 */
namespace OblaRo.Domain.Encje;

public class SesjaWydarzenia
{
    public Guid Id { get; private set; }
    public Guid WydarzenieId { get; private set; }
    public Guid HostId { get; private set; }
    public DateTime RozpoczetoUtc { get; private set; }
    public DateTime? ZakonczonoUtc { get; private set; }

    private SesjaWydarzenia() { }
}

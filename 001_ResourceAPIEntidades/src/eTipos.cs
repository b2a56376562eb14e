/*
 * Device technology codes and delivery-process states, each explicitly numbered.
 */
namespace ResourceAPI.Entidades
{
    public enum Tecnologia { Android = 1, IOS = 2, Windows = 3, Otro = 4 };
    public enum ProcesoEntregaStatus { Iniciado = 0, EnPerimetro = 1, Entregado = 2, Cancelado = 3 };
}

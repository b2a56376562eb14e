/*
 * Plain data holders for an account statement: five running totals plus a list of dated movement
 * rows, where each row carries its own charge, discount, surcharge, payment and balance amounts.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Administracion
{
    public class EstadoCuenta
    {
        public Double TotalCargo;
        public Double TotalDescuento;
        public Double TotalRecargo;
        public Double TotalAbono;
        public Double TotalSaldo;
        /// <summary>
        /// Not initialized here, so this stays null until a caller assigns a list.
        /// </summary>
        public List<EstadoCuentaDetalle> Detalles;
    }

    public class EstadoCuentaDetalle
    {
        public DateTime Fecha;
        public String Concepto;
        public String Descripcion;
        public Double Cargo;
        public Double Descuento;
        public Double Recargo;
        public Double Abono;
        public Double Saldo;
        public String Referencia;
    }
}

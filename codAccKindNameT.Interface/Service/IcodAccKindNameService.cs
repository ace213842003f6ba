/*
 * Declares a service contract with one operation: deleting data by the paccKind key.
 */
using codAccKindNameT.Domain;
using codAccKindNameT.Domain.DTOs;
using Core;

namespace codAccKindNameT.Interface.Service
{
    public interface IcodAccKindNameService
    {       
        int DeleteDataByKeys(string paccKind);
    }
}

/*
 * Registers AutoMapper maps in both directions between the codAccKindName entity and its DTO.
 */
using AutoMapper;
using codAccKindNameT.Domain;
using codAccKindNameT.Domain.DTOs;

namespace codAccKindNameT.Interface.AutoMapperProfile
{
    public class codAccKindNameProfile : Profile
    {
        public codAccKindNameProfile()
        {
            CreateMap<codAccKindName, codAccKindNameDTO>(); 
            // The reverse map turns incoming DTOs into entities.
            CreateMap<codAccKindNameDTO, codAccKindName>(); 
        }
    }
}

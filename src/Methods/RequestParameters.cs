/*
 * Name/value pair that RefreshData adds as one query parameter.
 */
namespace DravoVo.Methods;

public class RequestParameters
{
    public string paramName { get; set; }
    public string param { get; set; }
}

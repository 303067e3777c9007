/*
 * One validation error: the field it concerns, the error text and an error code.
 */
namespace BradaRio.Models.Validation;

public class ValidationErrorDto
{
    public string Field { get; set; }
    public string Error { get; set; }
    public string ErrorCode { get; set; }
}

/*
 * A validation failure with an overall message and the list of individual field errors.
 */
using System.Collections.Generic;

namespace BradaRio.Models.Validation;

public class ValidationErrorsDto
{
    public string Message { get; set; }
    public List<ValidationErrorDto> Errors { get; set; }
}

/*
 * Generic response wrapper holding a success flag, status code, optional error text and a typed
 * Result.
 */
namespace PelvaNo.Models;

public class ApiResponseModel<T> where T : new()
{
	public bool IsSuccess { get; set; }
	public int StatusCode { get; set; }
	public string? Error { get; set; }
	public T Result { get; set; } = new();
}

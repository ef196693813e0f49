/*
 * Public extension points: schema definitions listed and read by name, and token stores obtained
 * per context from a factory, offering read, write and named locks with a wait limit in
 * milliseconds.
 */
using System.Collections.Generic;
namespace System.Data.CData.Elasticsearch
{
	public interface ISchemaDefinition
	{
		List<string> ListSchemas();
		string GetSchema(string schemaName);
	}

	public interface ITokenStore
	{
		string ReadToken(string TokenName);
		void WriteToken(string TokenName, string Token);
		void AcquireLock(string TokenName, int MaxWaitMs);
		void ReleaseLock(string TokenName);
	}

	public interface ITokenStoreFactory
	{
		ITokenStore GetStore(string context);
	}
}

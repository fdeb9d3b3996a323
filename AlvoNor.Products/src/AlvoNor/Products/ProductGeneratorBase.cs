/*
 * Base class for generators that build products from a data source once. GenerateProducts runs the
 * subclass's DoGenerateProducts, then drops the data source and clears the subclass's product
 * cache, so any later call returns without doing anything. Subclasses look up products through
 * GetProductFromDataSource, which stores results by key in that cache.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Data;
using LorsaRa.Common;
using LorsaRa.Products;

namespace AlvoNor.Products
{
    public abstract class ProductGeneratorBase : IProductGenerator
    {
        private IDataSource? _dataSource;

        protected ProductGeneratorBase(IDataSource dataSource)
        {
            ValidationHelper.ValidateNonNullArgument(dataSource, nameof(dataSource));

            _dataSource = dataSource;
        }

        /// <summary>
        ///     Get the dataSource this generator will use to create the products.
        /// </summary>
        public IDataSource? DataSource
        {
            get => _dataSource;
        }

        /// <summary>
        ///     Generates the option products using the <see cref="DataSource"/> to create them.
        /// </summary>
        public void GenerateProducts(List<Product> products)
        {
            if (_dataSource is null)
            {
                return;
            }

            DoGenerateProducts(products);

            // Setting the source to null marks generation as done, and the early return above
            // relies on this.
            _dataSource = null;

            if(ProductCache is not null)
                ProductCache.Clear();
        }

        protected abstract void DoGenerateProducts(List<Product> products);

        protected abstract Dictionary<string, Product>? ProductCache { get; }

        protected Product? GetProductFromDataSource(Predicate<Product> predicate, string? cacheKey)
        {
            Product? product = null;

            // A null or empty key bypasses the cache; any other key requires ProductCache to be
            // non-null. Only products that are found get cached, so a key with no match is queried
            // again on every call.
            if (string.IsNullOrEmpty(cacheKey))
                product = _dataSource.Query<Product>().FirstOrDefault(p => predicate(p));
            else if (!ProductCache!.TryGetValue(cacheKey, out product))
            {
                product = _dataSource.Query<Product>().FirstOrDefault(p => predicate(p));

                if (product != null)
                    ProductCache[cacheKey] = product;
            }

            return product;
        }
    }
}

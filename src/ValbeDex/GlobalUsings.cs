// Entity and ServiceLink both name these types; in the controllers the simple name is the entity.
global using Category = Entity.Category;
global using Country = Entity.Country;
global using Deal = Entity.Deal;
global using Notification = Entity.Notification;
global using Order = Entity.Order;
global using Seller = Entity.Seller;
global using SubCategory = Entity.SubCategory;

var hijri = { name: "Hijri-AR" };

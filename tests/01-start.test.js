// The page answers and shows the login panel.
const { test } = require('node:test');
const assert = require('node:assert');
const { open } = require('./page');

test('the page shows the login panel with user name, password and Login', async () => {
    const { browser, page } = await open();
    try {
        for (const id of ['#username', '#password', '#but0'])
            assert.ok(await page.isVisible(id), id);
    } finally {
        await browser.close();
    }
});
